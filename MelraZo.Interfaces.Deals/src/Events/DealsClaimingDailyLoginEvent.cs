/*
 * Separate int-payload Prism event; its own class keeps its subscribers apart from other int
 * events.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsClaimingDailyLoginEvent : PubSubEvent<int>
    {
    }
}
