/*
 * An app notification that adds an integer ZsilverCount.
 */
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.Modules.Games.Models
{
    public class ZsilverAppNotification : AppNotification
    {
        public int ZsilverCount { get; set; }
    }
}
