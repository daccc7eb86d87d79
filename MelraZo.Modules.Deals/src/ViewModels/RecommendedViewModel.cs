namespace MelraZo.Modules.Deals.ViewModels
{
    using System.ComponentModel.Composition;
    using Microsoft.Practices.Prism.Regions;
    using MelraZo.Interfaces.Account;
    using MelraZo.Interfaces.Deals.Interfaces;

    /// <summary>
    /// The RecommendedViewModel.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class RecommendedViewModel : PageBaseViewModel, INavigationAware, IRegionMemberLifetime
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecommendedViewModel"/> class.
        /// </summary>
        /// <param name="accountService">The accountService.</param>
        /// <param name="dealsService">The dealsService.</param>
        /// <param name="ixtelinCenterService">The razorCenterService.</param>
        [ImportingConstructor]
        public RecommendedViewModel(IAccountService accountService, IDealsService dealsService, IIxtelinCenterService ixtelinCenterService)
            : base(accountService, dealsService, ixtelinCenterService)
        {
            // The page address comes from application settings, and the base view model loads it.
            this.PagePath = Properties.Settings.Default.RecommendedPath;
        }
    }
}
