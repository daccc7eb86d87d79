/*
 * Prism pub/sub event that hands each subscriber a bool payload.
 */
namespace MelraZo.Interfaces.Gamecaster.Events
{
    using Microsoft.Practices.Prism.PubSubEvents;

    public class GamecasterEnabledEvent : PubSubEvent<bool>
    {
    }
}
