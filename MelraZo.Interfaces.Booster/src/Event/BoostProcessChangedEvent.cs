/*
 * Prism event that delivers a BoostProcessData progress snapshot to subscribers.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Interfaces.Booster.Event
{
	public class BoostProcessChangedEvent : PubSubEvent<BoostProcessData>
	{
	}
}
