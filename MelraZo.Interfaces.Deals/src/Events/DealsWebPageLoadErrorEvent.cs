/*
 * Prism pub-sub event that carries DealsWebPageLoadErrorData payloads to its subscribers.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
	public class DealsWebPageLoadErrorEvent
			: PubSubEvent<DealsWebPageLoadErrorData>
	{
	}
}
