/*
 * Prism event with a plain string payload, distinct by type from DealsLanguageChangedEvent.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsRegionChangedEvent : PubSubEvent<string>
    {
    }
}
