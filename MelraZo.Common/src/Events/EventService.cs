/*
 * Gives static access to one Prism event aggregator, which Initialize must set before GetEvent is
 * used; also declares ThemeChangedEvent, whose payload is a ThemeNames value.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Common.Events
{
    public static class EventService
    {
        private static IEventAggregator _eventAggregator;

        public static void Initialize(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public static TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            return _eventAggregator.GetEvent<TEventType>();
        }
    }

    public class ThemeChangedEvent : PubSubEvent<Common.ThemeNames>
    {
    }
}
