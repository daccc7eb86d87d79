/*
 * Backs one URL-identified page in a Prism region and is created through MEF. Prism reuses an
 * instance only when the requested "Url" parameter matches its PageUrl. The first navigation
 * stores that URL and the optional IsAddRegion flag, then calls Refresh.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using Microsoft.Practices.Prism.Regions;
using Newtonsoft.Json.Linq;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals.Interfaces;

namespace MelraZo.Modules.Deals.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GeneralPageViewModel : PageBaseViewModel
    {
        private bool _isInitialized;

        [ImportingConstructor]
        public GeneralPageViewModel(IAccountService accountService, IDealsService dealsService,
                                    IIxtelinCenterService ixtelinCenterService) :
             base(accountService, dealsService, ixtelinCenterService)
        {
        }

        public override bool IsCache
        {
            get { return false; }
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // A missing or non-string Url parameter becomes null, which matches only while PageUrl
            // is still null.
            return (navigationContext.Parameters["Url"] as string) == PageUrl;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Repeat navigations keep the first URL and flag and skip Refresh.
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            PageUrl = navigationContext.Parameters["Url"] as string;
            if (navigationContext.Parameters["IsAddRegion"] != null)
            {
                // The unboxing cast throws if the parameter is present but not a bool.
                IsAddRegion = (bool) navigationContext.Parameters["IsAddRegion"];
            }

            Refresh();
        }

        public override void Initialize()
        {
        }
    }
}
