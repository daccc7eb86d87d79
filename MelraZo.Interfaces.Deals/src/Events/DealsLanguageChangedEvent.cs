/*
 * Prism event carrying a single string, distinct by type from other string events.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsLanguageChangedEvent : PubSubEvent<string>
    {
    }
}
