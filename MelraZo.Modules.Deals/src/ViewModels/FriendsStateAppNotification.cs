/*
 * App notification that runs the AppNotificationBase initialization and then reads the
 * notification content.
 */
using MelraZo.Common.Navigation;

namespace MelraZo.Modules.Deals.ViewModels
{
    public class FriendsStateAppNotification : AppNotificationBase
    {
        public override void Initialize()
        {
            base.Initialize();

            var content = Notification.Content;
        }
    }
}
