/*
 * Page view model for a single game, chosen by a long "GameID" navigation parameter. Prism reuses
 * an existing instance only when IsNavigationTarget finds the same ID. On the first navigation,
 * OnNavigatedTo stores the ID, sets PagePath and calls Refresh.
 */
namespace MelraZo.Modules.Deals.ViewModels
{
    using Microsoft.Practices.Prism.Regions;
    using MelraZo.Interfaces.Account;
    using MelraZo.Interfaces.Deals.Interfaces;
    using System.ComponentModel.Composition;

    /// <summary>
    /// NonShared gives each resolve its own instance, so one instance stays tied to one game.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GameDetailViewModel : PageBaseViewModel
    {
        private bool _isInitialized = false;

        private long _gameID;

        [ImportingConstructor]
        public GameDetailViewModel(IAccountService accountService, IDealsService dealsService, IIxtelinCenterService ixtelinCenterService)
            : base(accountService, dealsService, ixtelinCenterService)
        {

        }

        public override bool IsCache
        {
            get
            {
                return false;
            }
        }

        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            NavigationParameters Parameters = navigationContext.Parameters;

            // A missing or non-long value, such as a boxed int 5, fails this test and never
            // matches.
            if (Parameters["GameID"] is long)
                return _gameID == (long)Parameters["GameID"];
            else
                return false;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Later visits to the same instance run only the base logic.
            if (_isInitialized)
                return;

            // The flag is set before the parameter is checked, so an instance first reached
            // without a valid GameID never loads a game afterwards.
            _isInitialized = true;
            NavigationParameters Parameters = navigationContext.Parameters;

            if (Parameters["GameID"] is long)
            {
                _gameID = (long)Parameters["GameID"];

                // For example, GameID 42 gives "/item/42".
                PagePath = string.Format("/item/{0}", _gameID);
                Refresh();
            }
        }

        public override void Initialize()
        {
        }
    }
}
