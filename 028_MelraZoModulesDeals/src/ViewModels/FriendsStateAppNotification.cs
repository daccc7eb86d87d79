using MelraZo.Common.Navigation;
using MelraZo.Common.Components;
using MelraZo.Toolkit.Common;

namespace MelraZo.Modules.Deals.ViewModels
{
    public class FriendsStateAppNotification : AppNotificationBase
    {
        public override void Initialize()
        {
            // Runs the base setup before reading the notification content.
            base.Initialize();

            var content = Notification.Content;
        }
    }
}
