/*
 * Hooks the games module into the shell's event bus. Initialize subscribes handlers for game
 * start, game end, navigation changes and paid-game claims, and Release removes the same four.
 * When a game ends, it shows a post-game system notification if the settings allow it. That
 * notification's close callback opens the game dashboard and runs the deals claim flow, or else
 * falls back to an in-app reward notification. Two fields carry state between the handlers: a flag
 * that defers the reward notification until the next claim event, and the open notification's view
 * model. The deals service is optional, so the paths that use it check it for null first.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;

using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Modularity;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Modules.Games.Models;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.Modules.Games
{
    /// <summary>
    /// Exported to MEF under its own type so the Prism module manager can load it. The deals
    /// service import may be absent.
    /// </summary>
    [ModuleExport(typeof (GamesModule))]
    public class GamesModule : IMelraZoModule
    {
        /// <summary>
        /// Null when no IDealsService export exists, because the import uses AllowDefault. The code
        /// below checks it before each use.
        /// </summary>
        private IDealsService _dealsService;

        /// <summary>
        /// Set when a game ended before any zSilver was credited. The next claim event consumes it
        /// to show the reward notification, and any navigation clears it.
        /// </summary>
        private bool _isShowZSilverNotification;

        /// <summary>
        /// Holds the open reward notification's view model so that ShowZsilverRewardAppNotification
        /// opens at most one. It is cleared by that notification's callback, or when a post-game
        /// click finishes the notification.
        /// </summary>
        private ViewModels.ZsliverRewardInfoViewModel _zSilverRewardInfoViewModel;

        [ImportingConstructor]
        public GamesModule([Import(AllowDefault = true)] IDealsService dealsService)
        {
            LogService.Info(string.Empty);

            _dealsService = dealsService;
        }

        /// <summary>
        /// Pairs with Release, which removes the same four subscriptions. Any subscription added
        /// here needs a matching removal there.
        /// </summary>
        public void Initialize()
        {
            SubscribeGameEndedEvent();
            SubscribeGameStartedEvent();
            SubscribeNavigationChangedEvent();
            SubscribeClaimedZSilverEvent();
        }

        public void InitializeBeforeLogin()
        {
        }

        /// <summary>
        /// Completes synchronously; the returned task is already finished when the method returns.
        /// </summary>
        public Task InitializeEx()
        {
            // Register search card.
            GlobalSearchService.RegisterSearchCard("Games_SearchCard");

            // Register search module.
            GlobalSearchService.RegisterSearchModule("Games_SearchModule");

            return Task.FromResult<object>(null);
        }

        public string PreRelease(bool canConfirm)
        {
            return null;
        }

        public string PreUserLogout(bool canConfirm)
        {
            return null;
        }

        /// <summary>
        /// Removes exactly the handlers Initialize added, then returns an already completed task.
        /// </summary>
        public Task Release()
        {
            UnSubscribeGameEndedEvent();
            UnSubscribeGameStartedEvent();
            UnSubscribeNavigationChangedEvent();
            UnsubcribeClaimedZSilverEvent();

            return Task.FromResult<object>(null);
        }

        public Task UserLoggedOut()
        {
            return Task.FromResult<object>(null);
        }

        public Task UserLoggedIn()
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Shows the centered inline claim dialog for one game. The content object receives the
        /// game GUID, and no callback is passed.
        /// </summary>
        private void ShowGameLaunchZSilverNotificationDialog(Guid entryID)
        {
            LogService.Info("Show Deals_GameLaunchZSilverNotificationDialog");

            DialogService.ShowInline(
             "Deals_GameLaunchZSilverNotificationDialog",
             System.Windows.HorizontalAlignment.Center,
             System.Windows.VerticalAlignment.Center,
             MelraZo.Toolkit.Interactivity.InlineDialogStyles.GameClaimCore,
             new Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification
             {
                 Content = new GameLaunchZSilverNotificationDialogContent(entryID)
             }, null);
        }

        /// <summary>
        /// Opens the auto-closing reward notification, starting at a zSilver count of 0, only when
        /// none is currently tracked.
        /// </summary>
        private void ShowZsilverRewardAppNotification()
        {
            if (_zSilverRewardInfoViewModel == null)
            {
                var appNotificationInfo = new ZsilverAppNotification
                {
                    ZsilverCount = 0,
                    IsAutoClose = true
                };


                IInteractionRequestAware appwin = AppNotificationService.Show(
         "ZsliverRewardInfo",
         appNotificationInfo,
         (o) =>
         {
             // Tracking is dropped first so that a later call can open a new notification. Then
             // the game launch reward is fetched, and if it carries a dashboard URL, the Rewards
             // page opens with that URL as its Url parameter.
             _zSilverRewardInfoViewModel = null;

             if (_dealsService != null)
             {
                 PaidToPlayInfo result = _dealsService.GetGameLaunchReward();

                 if (result != null && !string.IsNullOrEmpty(result.DashboardUrl))
                 {
                     var navigationParameters = new NavigationParameters();
                     navigationParameters.Add("Url", result.DashboardUrl);
                     NavigationService.Navigate("Rewards", "Rewards_Achievements", "Deals_GeneralPage", navigationParameters);
                 }
             }
         });

                // The as cast leaves the field null if Show returns some other type, and in that
                // case nothing stops a second notification from opening.
                _zSilverRewardInfoViewModel = appwin as ViewModels.ZsliverRewardInfoViewModel;
            }
        }

        #region GameEndedEvent

        /// <summary>
        /// The game-end, game-start and claim handlers are marshalled to the UI thread because they
        /// open notifications and dialogs. The navigation handler only clears a flag, so it keeps
        /// the default thread option.
        /// </summary>
        private void SubscribeGameEndedEvent()
        {
            EventService.GetEvent<Interfaces.Games.Events.GameEndedEvent>()
                        .Subscribe(OnGameEnded, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        }

        private void UnSubscribeGameEndedEvent()
        {
            EventService.GetEvent<Interfaces.Games.Events.GameEndedEvent>()
                         .Unsubscribe(OnGameEnded);
        }

        private void SubscribeNavigationChangedEvent()
        {
            EventService.GetEvent<NavigationChangedEvent>()
                        .Subscribe(OnNavigationChanged);
        }

        private void UnSubscribeNavigationChangedEvent()
        {
            EventService.GetEvent<NavigationChangedEvent>()
                        .Unsubscribe(OnNavigationChanged);
        }

        private void SubscribeClaimedZSilverEvent()
        {
            EventService.GetEvent<DealsPaidGameClaimedEvent>()
                        .Subscribe(OnClaimedZSilver, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        }

        private void UnsubcribeClaimedZSilverEvent()
        {
            EventService.GetEvent<DealsPaidGameClaimedEvent>()
                        .Unsubscribe(OnClaimedZSilver);
        }

        /// <summary>
        /// Consumes the deferred flag once. The first claim event after an eligible game end shows
        /// the reward notification, and later ones do nothing until the flag is set again.
        /// </summary>
        private void OnClaimedZSilver(DealsPaidGameClaimedData data)
        {
            if (_isShowZSilverNotification)
            {
                _isShowZSilverNotification = false;
                ShowZsilverRewardAppNotification();
            }
        }

        /// <summary>
        /// Navigating anywhere drops a pending reward notification, so a claim event that arrives
        /// afterwards shows nothing.
        /// </summary>
        private void OnNavigationChanged(RegionNavigationEventArgs obj)
        {
            _isShowZSilverNotification = false;
        }

        /// <summary>
        /// Chooses between a post-game system notification and the in-app reward path, based on the
        /// system notification settings and on whether the game is in a paid-claim state.
        /// </summary>
        private void OnGameEnded(Interfaces.Games.Models.Game e)
        {
            // False when there is no deals service, so without one only the game-launch setting
            // can allow the system notification.
            var isIncludePaidGame = _dealsService != null && _dealsService.IsGamePreClaimOrDuringClaimOrCliamed(e.ID.GameGUID);
            var appConfig = AppConfig.Instance;
            if (!appConfig.SystemNotificationSettings.Enabled)                                                                  // Global system notifications not allowed
            {
                AddClaimedZSilverToAppNotificationIfNeed(e);
                return;
            }

            // Example: launch notifications off, zSilver notifications on and a paid game gives
            // !false && !(true && true), which is false, so the notification still shows. The same
            // settings with an unpaid game take the fallback.
            if (!appConfig.SystemNotificationSettings.GameLaunchRelatedEnabled && !(appConfig.SystemNotificationSettings.ZSilverRelatedEnabled && isIncludePaidGame)) // Game related notification not allowed
            {   
                AddClaimedZSilverToAppNotificationIfNeed(e);
                return;
            }

            // Queued on the dispatcher rather than shown directly, so the notification is created
            // after this handler has returned.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                (Action)(() =>
                         {
                             SystemNotificationService.Show(
                                                            "Games_PostGame",
                                                            new PostGameNotification
                                                            {
                                                                IsClickEnabled = false, 
                                                                IsShowCloseButton = false, 
                                                                IsAutoClose = true, 
                                                                GameItem = e
                                                            }, 
                                                            null, 
                                                            (s) =>
                                                            {
                                                                // Without a game item on the returned notification,
                                                                // there is nothing to open or claim.
                                                                if (s.GameItem == null)
                                                                {
                                                                    return;
                                                                }
            
                                                                // Claim state is read once, before SendGameEnd below
                                                                // can change it, so both branches act on the same
                                                                // value. It stays CanNot when there is no deals
                                                                // service.
                                                                GameClaimStates cache = GameClaimStates.CanNot;
                                                                if (_dealsService != null && e != null)
                                                                {
                                                                    cache = _dealsService.GetGameClaimState(e.ID.GameGUID);
                                                                }
            
                                                                // A close by click brings the app forward and runs
                                                                // the claim flow. Any other close only decides
                                                                // whether to show the reward notification now or
                                                                // defer it.
                                                                if (s.IsCloseByClick)
                                                                                                 {
                                         var navParam = new NavigationParameters();
                                         navParam.Add("Game", s.GameItem);
                                         // The window restore is queued separately on the
                                         // dispatcher, so it runs after the navigation below has
                                         // been issued.
                                         System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                         {
                                             if (System.Windows.Application.Current.MainWindow != null)
                                             {
                                                 // A hidden main window is shown with Systray
                                                 // recorded as its open trigger, and a minimized one
                                                 // is then restored to Normal.
                                                 if (!System.Windows.Application.Current.MainWindow.IsVisible)
                                                 {
                                                     ShellData.SetOpenTrigger(System.Windows.Application.Current.MainWindow, ShellOpenTriggers.Systray);
                                                     System.Windows.Application.Current.MainWindow.Show();
                                                 }

                                                 if (System.Windows.Application.Current.MainWindow.WindowState ==
                                                     System.Windows.WindowState.Minimized)
                                                 {
                                                     System.Windows.Application.Current.MainWindow.WindowState =
                                                         System.Windows.WindowState.Normal;
                                                 }
                                             }
                                         }));

                                         // Navigates unless the current page is already
                                         // Games_GameDashboard showing a Game with the same ID. An
                                         // empty page name, another page, or a missing or non-Game
                                         // parameter all cause navigation.
                                         if (string.IsNullOrEmpty(NavigationService.CurrentPagePath.PageName) ||
                                             !NavigationService.CurrentPagePath.PageName.Equals("Games_GameDashboard") ||
                                             NavigationService.CurrentPageEntry.Parameters["Game"] as
                                                 Interfaces.Games.Models.Game == null ||
                                             !(NavigationService.CurrentPageEntry.Parameters["Game"] as
                                                 Interfaces.Games.Models.Game).ID.Equals(e.ID))
                                         {
                                             NavigationService.Navigate("Games", "Games_MyGames", "Games_GameDashboard",
                                                 navParam);
                                         }

                                                                    if (_dealsService != null && e != null)
                                                                    {
                                            if (cache != GameClaimStates.CanNot)
                                            {
                                                // The game end is reported only from NotStart; other
                                                // claim states just get the dialog.
                                                if (cache == GameClaimStates.NotStart)
                                                {
                                                    _dealsService.SendGameEnd(e.ID.GameGUID);
                                                }

                                                // 49016: Pre-Claim & Claim From the system tray
                                                ShowGameLaunchZSilverNotificationDialog(e.ID.GameGUID);

                                                // 50725, 50726
                                                if (_zSilverRewardInfoViewModel != null) // Before game ended, it has app notification info
                                                {
                                                    // Closes any reward notification opened before the
                                                    // game ended, since the claim dialog above now
                                                    // covers that game, and forgets it so that a new one
                                                    // can open later.
                                                    if (_zSilverRewardInfoViewModel.FinishInteraction != null)
                                                    {
                                                        _zSilverRewardInfoViewModel.FinishInteraction();
                                                    }

                                                    _zSilverRewardInfoViewModel = null;
                                                }
                                            }
                                        }
                                                                }
                                                                else
                                                                {
                                                                    // cache can only differ from CanNot when _dealsService
                                                                    // was non-null above, so the call below never runs
                                                                    // on a null service.
                                                                    if (cache != GameClaimStates.CanNot)
                                                                    {
                                                                        PaidZSilver zSilverInfo = _dealsService.CurrentClaimedZSilver(e.ID.GameGUID);
                                         // A total above zero means zSilver is already credited,
                                         // so the notification shows at once. Otherwise the flag
                                         // waits for the next claim event.
                                         if (zSilverInfo.Total > 0)
                                         {
                                             ShowZsilverRewardAppNotification();
                                         }
                                         else
                                         {
                                             _isShowZSilverNotification = true;
                                         }
                                                                    }
                                                                }
                                                            });
                         }));
        }

        /// <summary>
        /// Fallback used when the settings block the system notification. It shows the in-app
        /// reward notification at once if zSilver is credited. Otherwise it defers the notification
        /// to the next claim event, but only if the game is in a pre-claim, claiming or claimed
        /// state.
        /// </summary>
        private void AddClaimedZSilverToAppNotificationIfNeed(Interfaces.Games.Models.Game game)
        {
            if (_dealsService != null)
            {
                // Returns on a missing game, ID or GUID. The null-conditional chain keeps any of
                // them from throwing here.
                var gameID = game?.ID?.GameGUID;
                if (gameID == null) { return; }
            }
            else
            {
                return;
            }

            PaidZSilver zSilverInfo = _dealsService.CurrentClaimedZSilver(game.ID.GameGUID);

            if (zSilverInfo.Total > 0)
            {
                ShowZsilverRewardAppNotification();
            }
            else 
            {
                // Unlike the post-game callback, which defers whenever the claim state is not
                // CanNot, this path defers only for games the deals service reports in one of
                // those states.
                if (_dealsService.IsGamePreClaimOrDuringClaimOrCliamed(game.ID.GameGUID))
                {
                    _isShowZSilverNotification = true;
                }
            }
        }
        #endregion

        #region GameStartedEvent

        private void SubscribeGameStartedEvent()
        {
            EventService.GetEvent<GameStartedEvent>()
                        .Subscribe(OnGameStarted, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        }

        private void UnSubscribeGameStartedEvent()
        {
            EventService.GetEvent<GameStartedEvent>()
                         .Unsubscribe(OnGameStarted);
        }

        /// <summary>
        /// Shows the zSilver start notification only when every check passes. There must be a deals
        /// service and a non-null game, and the game must support zSilver rewards. Both the global
        /// and the zSilver system notification settings must also be on.
        /// </summary>
        private void OnGameStarted(Interfaces.Games.Models.Game e)
        {
            var appConfig = AppConfig.Instance;

            if (_dealsService != null)
            {
                if (e == null) { return; }

                if (_dealsService.IsGameSupportRewardZSilver(e.ID.GameGUID))
                {
                    if (appConfig.SystemNotificationSettings.Enabled &&
                        appConfig.SystemNotificationSettings.ZSilverRelatedEnabled)
                    {
                        // Clickable, closable and auto-closing, with no callback, so closing it
                        // triggers nothing in this module.
                        SystemNotificationService.Show(
                            "Games_ZsilverGameStartInfo",
                            new PostGameNotification {IsClickEnabled = true, IsShowCloseButton = true, IsAutoClose = true, GameItem = e},
                            null,
                            null);
                    }
                }
            }
        }
        #endregion
    }
}
