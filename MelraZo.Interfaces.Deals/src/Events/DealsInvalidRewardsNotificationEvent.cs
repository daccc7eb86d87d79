/*
 * Prism event with an object payload that subscribers may ignore or cast.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsInvalidRewardsNotificationEvent : PubSubEvent<object>
    {
    }
}
