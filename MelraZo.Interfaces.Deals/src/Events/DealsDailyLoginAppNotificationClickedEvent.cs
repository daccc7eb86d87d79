/*
 * Prism event with an untyped object payload; subscribers cast whatever is published.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsDailyLoginAppNotificationClickedEvent : PubSubEvent<object>
    {
    }
}
