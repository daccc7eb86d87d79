/*
 * Prism event with an int payload; Prism tells events apart by their class type.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsClaimedDailyLoginEvent : PubSubEvent<int>
    {
    }
}
