using MelraZo.Interfaces.Account.Model;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.ViewModels
{
	/// <summary>
	/// IxtelinNotificationViewModel.Refresh expects its notification to be this type and reads the
	/// news data from it.
	/// </summary>
	public class IxtelinNotificationWrapper : AppNotification
	{
		private IxtelinNotification _ixtelinNotification;
		public IxtelinNotification IxtelinNotification
		{
			get { return _ixtelinNotification; }
			set { _ixtelinNotification = value; }
		}
	}
}
