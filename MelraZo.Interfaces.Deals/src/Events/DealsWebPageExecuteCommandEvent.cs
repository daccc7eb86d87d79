/*
 * Prism event whose payload is a DealsWebPageCommandNames value.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
    public class DealsWebPageExecuteCommandEvent : PubSubEvent<DealsWebPageCommandNames>
    {
    }
}
