/*
 * Prism event whose payload is a list of ZSilverReward. Every subscriber gets the same list object
 * that was published, so changes one subscriber makes are seen by the others.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Deals.Modes;
using System.Collections.Generic;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsUserZSilverRewardEvent : PubSubEvent<List<ZSilverReward>>
    {
    }
}
