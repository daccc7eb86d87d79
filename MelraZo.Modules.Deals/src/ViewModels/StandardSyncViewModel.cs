/*
 * Sync view model for a caller-chosen platform that turns off game syncing and uses
 * StandardPlatformLoginView as its login view.
 */
using MelraZo.Interfaces.Deals.Modes;
using System;
using MelraZo.Modules.Deals.Views;

namespace MelraZo.Modules.Deals.ViewModels
{
    public class StandardSyncViewModel : PlatformSyncViewModel
    {
        public StandardSyncViewModel(GamePlatforms platform)
            : base(platform)
        {
            IsSyncGamesAvailable = false;
        }

        public override Type LoginViewType
        {
            get { return typeof(StandardPlatformLoginView); }
        }
    }
}
