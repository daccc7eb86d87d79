/*
 * Named list type over TweakItem from the interfaces model namespace.
 */
using MelraZo.Interfaces.Booster.Model;
using System.Collections.Generic;

namespace MelraZo.Services.Booster.Model
{
    public class TweakItems : List<TweakItem>
    {

    }
}
