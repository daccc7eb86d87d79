/*
 * A system notification that also carries the Game it concerns.
 */
using MelraZo.Interfaces.Games.Models;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.Modules.Games.Models
{
    public class PostGameNotification : SystemNotification
    {
        public Game GameItem { get; set; }
    }
}
