/*
 * Prism event whose payload is a DealsServiceStatuses value.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsServiceStatusChangedEvent : PubSubEvent<DealsServiceStatuses>
    {
    }
}
