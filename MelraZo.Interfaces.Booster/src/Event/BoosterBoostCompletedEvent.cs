/*
 * Prism event delivering a BoostCompletedData with two integer totals: released RAM and released
 * item count.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Booster.Event
{
	public class BoosterBoostCompletedEvent : PubSubEvent<BoostCompletedData>
	{
	}

	public class BoostCompletedData
	{
		public int ReleaseRam { get; set; }

		public int ReleaseItemsCount { get; set; }

	}
}
