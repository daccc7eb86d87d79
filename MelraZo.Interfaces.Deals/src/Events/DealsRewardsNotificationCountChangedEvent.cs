/*
 * Prism event with an int payload; nothing limits its range.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsRewardsNotificationCountChangedEvent : PubSubEvent<int>
    {
    }
}
