/*
 * Two notification types carry a ZSilverReward, one built on ImageSystemNotification and one on
 * AppNotification; ZSilverRewardNotificationViewModel reads the reward only from the
 * AppNotification one.
 */
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.ViewModels
{
	public class ZSilverRewardSystemNotification : ImageSystemNotification
	{
        private ZSilverReward _zSilverReward;
	    public ZSilverReward ZSilverReward
		{
			get { return _zSilverReward; }
			set { _zSilverReward = value; }
		}
	}

	public class ZSilverRewardAppNotification : AppNotification
	{
		private ZSilverReward _zSilverReward;
		public ZSilverReward ZSilverReward
		{
			get { return _zSilverReward; }
			set { _zSilverReward = value; }
		}
	}
}
