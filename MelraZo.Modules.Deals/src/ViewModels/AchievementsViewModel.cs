/*
 * Page view model for the achievements page. MEF creates a new instance for each import. It passes
 * the three injected services to PageBaseViewModel and takes its page path from application
 * settings. It turns caching off, and every other override simply calls the base.
 */
using System.CodeDom.Compiler;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Modules.Deals.Properties;

namespace MelraZo.Modules.Deals.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AchievementsViewModel : PageBaseViewModel
    {
        [ImportingConstructor]
        public AchievementsViewModel(IAccountService accountService, IDealsService dealsService, IIxtelinCenterService ixtelinCenterService)
            : base(accountService, dealsService, ixtelinCenterService)
        {
            // The path is read once, at construction, from the user settings. A settings change
            // made later does not reach an existing instance.
            PagePath = Settings.Default.AchievementsPath;
        }

        public override bool IsCache
        {
            get
            {
                // Always false, so this page opts out of any caching that PageBaseViewModel
                // applies to pages that return true.
                return false;
            }
        }

        /// <summary>
        /// These overrides add nothing to the base behavior; they only forward the call.
        /// </summary>
        public override bool IsNavigationTarget(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            return base.IsNavigationTarget(navigationContext);
        }

        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }

        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
