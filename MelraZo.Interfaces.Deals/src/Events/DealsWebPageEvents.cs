/*
 * Page and command names, plus a Prism pub-sub event that publishes a navigation request between
 * two pages.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Interfaces.Deals.Events
{
	public enum DealsWebPageNames
	{
		Achievements,
		DailyLoginCampaign,
	}

	public enum DealsWebPageCommandNames
	{
		ClaimDailyLoginZSilver,
	}

	public class DealsWebPageNavigationRequest
	{
		public DealsWebPageNavigationRequest(DealsWebPageNames from, DealsWebPageNames to)
		{
			From = from;
			To = to;
		}

		/// <summary>
		/// The private setters are written only in the constructor, fixing both pages.
		/// </summary>
		public DealsWebPageNames From { get; private set; }
		public DealsWebPageNames To { get; private set; }
	}

	public class DealsWebPageNavigateEvent : PubSubEvent<DealsWebPageNavigationRequest>
	{
	}
}
