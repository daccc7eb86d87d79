/*
 * Sync view model fixed to GamePlatforms.Steam, whose login view type is SteamLoginView.
 */
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Modules.Deals.Views;
using System;
namespace MelraZo.Modules.Deals.ViewModels
{
    public class SteamSyncViewModel : PlatformSyncViewModel
    {
        public SteamSyncViewModel()
            : base(GamePlatforms.Steam)
        {
        }

        public override Type LoginViewType
        {
            get { return typeof(SteamLoginView); }
        }
    }
}
