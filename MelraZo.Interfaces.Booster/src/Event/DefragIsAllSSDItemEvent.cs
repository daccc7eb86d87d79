/*
 * Prism event carrying one bool, named for whether all defrag items are SSDs.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Booster.Event
{
	public class DefragIsAllSSDItemEvent : PubSubEvent<bool>
	{
	}
}
