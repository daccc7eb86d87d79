/*
 * Page view model for the featured page. MEF creates a new instance for each import. It hands the
 * injected services to PageBaseViewModel and sets PagePath from the FeaturedPath setting; all
 * other behavior comes from the base class.
 */
using System.CodeDom.Compiler;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Modules.Deals.Properties;

namespace MelraZo.Modules.Deals.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FeaturedViewModel : PageBaseViewModel, INavigationAware, IRegionMemberLifetime
    {
        [ImportingConstructor]
        public FeaturedViewModel(IAccountService accountService, IDealsService dealsService, IIxtelinCenterService ixtelinCenterService)
            : base(accountService, dealsService, ixtelinCenterService)
        {
            Settings settings = Settings.Default;
            // Read once at construction, so a later settings change does not reach an existing
            // instance.
            PagePath = settings.FeaturedPath;
        }
    }
}
