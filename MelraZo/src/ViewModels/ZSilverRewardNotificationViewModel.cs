/*
 * Shows a ZSilver reward notification: Initialize copies the reward's count and claim URL from a
 * ZSilverRewardAppNotification into properties.
 */
using System.ComponentModel.Composition;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;

namespace MelraZo.ViewModels
{
    /// <summary>
    /// ZSilver報酬通知画面のViewModel
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
	public class ZSilverRewardNotificationViewModel : AppNotificationBase
	{
		/// <summary>
		/// ZSilver数を参照するプロパティ名
		/// </summary>
		public const string ZSilverCountPropertyName = "ZSilverCount";
		private int _zSilverCount;
		public int ZSilverCount
		{
			get { return _zSilverCount; }
			set
			{
				if (_zSilverCount == value)
					return;
				_zSilverCount = value;
				this.OnPropertyChanged(ZSilverCountPropertyName);
			}
		}

		private string _claimUrl;
		/// <summary>
		/// Unlike ZSilverCount, this setter raises no PropertyChanged, so assignments made after a
		/// binding has read it are not pushed to the view.
		/// </summary>
		public string ClaimUrl
		{
			get { return _claimUrl; }
			set { _claimUrl = value; }
		}

		/// <summary>
        /// 初期化処理を行います
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			// A notification of another type or a missing reward is logged as an error and leaves
			// both properties unchanged, which is 0 and null on a new instance.
			var wrap = this.Notification as ZSilverRewardAppNotification;
		    if (wrap == null)
		    {
				LogService.Error("Notification is not ZSilverRewardWrapper", "Initialize");
                return;
		    }
			var reward = wrap.ZSilverReward;
		    if (reward == null)
		    {
		        LogService.Error("reward is null", "Initialize");
		        return;
		    }
		    ZSilverCount = reward.ZSilverCount;
		    ClaimUrl = reward.ClaimUrl;
		}
	}
}
