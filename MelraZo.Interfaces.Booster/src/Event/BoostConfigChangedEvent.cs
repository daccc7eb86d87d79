/*
 * Prism pub/sub event whose subscribers receive the updated BoostConfig payload.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Interfaces.Booster.Event
{
	public class BoostConfigChangedEvent : PubSubEvent<BoostConfig>
	{
	}
}
