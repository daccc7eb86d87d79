/*
 * Shows the reward web page for one game entry in an embedded Chromium browser and keeps that page
 * current. Navigating to the view reads the game entry ID, hooks browser and application events,
 * and runs Refresh; navigating away removes those hooks. Refresh gets the widget URL from the
 * deals service and builds an address that carries the base64 user ID and token, theme, entry
 * assembly version and game ID, then either sets the browser address or reloads it. If the browser
 * is busy, a flag makes the loading-state handler run Refresh again later. If the user token is
 * unusable on first load, a single token refresh is started and the token-refreshed event retries.
 */
namespace MelraZo.Modules.Deals.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using CefSharp;
    using CefSharp.Wpf;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.Regions;
    using MelraZo.Common.Common;
    using MelraZo.Common.Events;
    using MelraZo.Common.Logging;
    using MelraZo.Common.Navigation;
    using MelraZo.Interfaces.Account;
    using MelraZo.Interfaces.Deals;
    using MelraZo.Interfaces.Deals.Events;
    using MelraZo.Interfaces.Deals.Interfaces;
    using MelraZo.Interfaces.Deals.Modes;
    using MelraZo.Modules.Deals.JsInteractions;
    using MelraZo.Modules.Deals.Properties;
    using MelraZo.Toolkit;
    using MelraZo.Toolkit.Controls;
    using MelraZo.Interfaces.Account.Event;
    using System.Windows.Threading;
    using System.Threading;

    /// <summary>
    /// The view model for the game reward widget
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GameRewardWidgetViewModel : PageBase
    {
        private IDealsService _dealsService;
        private IAccountService _accountService;
        /// <summary>
        /// Set from the navigation parameters, sent to the page as gmsGuid, and used to filter
        /// claim events; stays Guid.Empty when no parameter was passed.
        /// </summary>
        private Guid _gameEntryID;
        /// <summary>
        /// Set when Refresh stopped for lack of a usable token; OnUserTokenRefreshed clears it and
        /// refreshes.
        /// </summary>
        private bool _isWaitTokenRefresh;
        /// <summary>
        /// Gate holding 0 or 1 so only one RefreshTokenAsync call runs at a time; it is an int
        /// because Interlocked.CompareExchange works on int, not bool.
        /// </summary>
        private int _isTokenRefreshing;
        /// <summary>
        /// Set when Refresh was called while the browser was loading, so the loading-state handler
        /// replays Refresh once loading ends.
        /// </summary>
        private bool _needRefresh;
        /// <summary>
        /// Initialize and Release use this without a null check, so the view must assign Browser
        /// before navigation reaches them.
        /// </summary>
        private CefBrowser _browser;

        [ImportingConstructor]
        public GameRewardWidgetViewModel(IDealsService dealsService, IAccountService accountService)
        {
            _dealsService = dealsService;
            _accountService = accountService;
        }

        public CefBrowser Browser
        {
            get
            {
                return _browser;
            }

            set
            {
                _browser = value;
            }
        }

        /// <summary>
        /// Initiailize.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Browser handlers are attached here and detached in Release, so Initialize and
            // Release must stay paired.
            _browser.FrameLoadError += _browser_FrameLoadError;
            _browser.LoadingStateChanged += _browser_LoadingStateChanged;

            Refresh();

            // Unsubscribing first keeps a handler from being registered twice, because
            // OnNavigatedTo calls Initialize on every visit; UIThread delivery lets the handlers
            // touch the browser directly.
            EventService.GetEvent<DealsPaidGameClaimedEvent>().Unsubscribe(OnDealsGameLaunchClaimedEvent);
            EventService.GetEvent<DealsPaidGameClaimedEvent>().Subscribe(OnDealsGameLaunchClaimedEvent,
                    ThreadOption.UIThread);

            EventService.GetEvent<DealsLanguageChangedEvent>().Unsubscribe(OnDealsLanguageChanged);
            EventService.GetEvent<DealsLanguageChangedEvent>().Subscribe(OnDealsLanguageChanged,
                    ThreadOption.UIThread);

            EventService.GetEvent<UserTokenRefreshedEvent>().Unsubscribe(OnUserTokenRefreshed);
            EventService.GetEvent<UserTokenRefreshedEvent>().Subscribe(OnUserTokenRefreshed,
                   ThreadOption.UIThread);

            EventService.GetEvent<ThemeChangedEvent>().Unsubscribe(OnThemeChanged);
            EventService.GetEvent<ThemeChangedEvent>().Subscribe(OnThemeChanged,
                    ThreadOption.UIThread);
        }

        public override void Release()
        {
            // Called from OnNavigatedFrom, so leaving the view stops all event-driven refreshes
            // until the next navigation.
            _browser.FrameLoadError -= _browser_FrameLoadError;            
            _browser.LoadingStateChanged -= _browser_LoadingStateChanged;

            base.Release();

            EventService.GetEvent<DealsPaidGameClaimedEvent>().Unsubscribe(OnDealsGameLaunchClaimedEvent);
            EventService.GetEvent<DealsLanguageChangedEvent>().Unsubscribe(OnDealsLanguageChanged);
            EventService.GetEvent<UserTokenRefreshedEvent>().Unsubscribe(OnUserTokenRefreshed);
            EventService.GetEvent<ThemeChangedEvent>().Unsubscribe(OnThemeChanged);
        }

        /// <summary>
        /// On refresh.
        /// </summary>
        public override void Refresh()
        {
            // Get the link of web page
            PaidToPlayInfo gameLaunch = _dealsService.GetGameLaunchReward();
            // With no reward info or an empty widget URL, the error is logged and the current page
            // is left unchanged.
            if (gameLaunch == null || string.IsNullOrEmpty(gameLaunch.GameWidgetUrl))
            {
                LogService.Error(string.Format("Refresh game launch reward widget page failed: {0}", gameLaunch), "Refresh");
                return;
            }

            if (_browser != null)
            {
                // A refresh during loading is not run now; _needRefresh makes
                // _browser_LoadingStateChanged call Refresh again after the load completes.
                if (_browser.IsLoading)
                {
                    // 进入重加载。
                    _needRefresh = true;
                    LogService.Warn("Browser is loading, discard refresh.", "Refresh");
                    return;
                }

                // Cleared because this call performs the refresh itself.
                _needRefresh = false;

                // Will reset the startup url.
                if (string.IsNullOrEmpty(_browser.Address))
                {
                    var accountService = _accountService;
                    var user = accountService.GetCurrentUser();
                    // The refresh waits for a token: the flag is set and a refresh is requested,
                    // and OnUserTokenRefreshed calls Refresh when the token arrives.
                    if (user == null || !user.IsTokenAvailable)
                    {
                        // If send token to account, must alway try if token valid, for upgrade scene.
                        _isWaitTokenRefresh = true;
                        LogService.Warn("User token invalid, discard refresh.", "Refresh");
                        RefreshToken();
                        return;
                    }
                }

                var stopCmd = _browser.StopCommand;
                // Stops any navigation in progress, but only once the underlying browser exists
                // and the command reports it can run.
                if (_browser.GetBrowser() != null && stopCmd != null && stopCmd.CanExecute(null))
                {
                    // Stop the browser.
                    stopCmd.Execute(null);
                }

                // Generate the url and reload or navigate.
                string newPage = CreatePageUrl(gameLaunch.GameWidgetUrl, this._gameEntryID);                            

                // A changed URL, for example after a theme or token change, is assigned to
                // Address, which navigates; an identical URL is reloaded through RefreshCommand
                // instead.
                if (!string.Equals(newPage, _browser.Address))
                {
                    // Not same url, set address, will auto navigate.
                    _browser.Address = newPage;
                }
                else
                {
                    // Do reload.
                    var refreshCmd = _browser.RefreshCommand;
                    if (refreshCmd != null && refreshCmd.CanExecute(null))
                    {
                        refreshCmd.Execute(null);
                    }
                }

                // Logs the base widget URL, not the composed one that holds the token.
                LogService.Info(string.Format("Refresh page: {0}", gameLaunch.GameWidgetUrl), "Refresh");
            }
            else
            {
                LogService.Error("Refresh failed, _browser is null.", "Refresh");
            }
        }

        /// <summary>
        /// On navigateFrom handler.
        /// This handler is per module since it potentially might not be the same navigation service
        /// getting the event.
        /// </summary>
        /// <param name="navigationContext">Navigation context</param>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Release drops every subscription; a later OnNavigatedTo calls Initialize again and
            // restores them.
            Release();
        }

        /// <summary>
        /// On navigateTo handler.
        /// This handler is per module since it potentially might not be the same navigation service
        /// getting the event.
        /// </summary>
        /// <param name="navigationContext">Navigation context</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            NavigationParameters para = navigationContext.Parameters;
            // The parameter is optional and keeps the previous ID when absent; a value that is not
            // a Guid makes the cast throw InvalidCastException.
            if (para["GameEntryID"] != null)
            {
                this._gameEntryID = (Guid)para["GameEntryID"];
            }
            // Runs after the ID is stored so the first Refresh builds the URL with it.
            Initialize();
        }

        /// <summary>
        /// Raised when the browser loading state changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void _browser_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            // Acts only when a load ends with a refresh pending; the flag is cleared before the
            // await so later load transitions do not queue a second replay.
            if (!e.IsLoading && _needRefresh)
            {
                // Loading finished, do the pending refresh.
                _needRefresh = false;
                // Waits one second, then queues Refresh through the browser's Dispatcher because
                // this event may be raised off the UI thread.
                await Task.Delay(1000);
                _browser.Dispatcher.BeginInvoke((Action)Refresh);
            }
        }

        // The server is down, this is like 404 page unexist.
        private void _browser_FrameLoadError(object sender, MelraZo.Toolkit.Controls.FrameLoadErrorEventArgs e)
        {
            Settings settings = Settings.Default;
            // The error counts as an achievements page when the failed URL contains the configured
            // path; null values are replaced by empty strings before the test.
            bool isAchievementsPage = (e.FailedUrl ?? string.Empty).Contains(settings.AchievementsPath ?? string.Empty);
            DealsWebPageLoadErrorData data = new DealsWebPageLoadErrorData(e.ErrorText, e.FailedUrl, isAchievementsPage);
            // The error is only published for other subscribers to handle; nothing here retries
            // the load.
            EventService.GetEvent<DealsWebPageLoadErrorEvent>().Publish(data);
        }

        private void OnThemeChanged(ThemeNames obj)
        {
            LogService.Info(string.Format("Theme changed: {0}, refresh page.", obj), "OnThemeChanged");
            Refresh();
        }

        /// <summary>
        /// async void and fire-and-forget: callers do not wait, and every exception is caught and
        /// logged here.
        /// </summary>
        private async void RefreshToken()
        {
            // Begin to request token refresh.
            if (Interlocked.CompareExchange(ref _isTokenRefreshing, 1, 0) == 1)
            {
                // Is during requesting, discard this.
                LogService.Info("Token is during refresh, discard this request.", "RefreshToken");
                return;
            }

            try
            {
                LogService.Info("Call RefreshTokenAsync.", "RefreshToken");
                await _accountService.RefreshTokenAsync();
            }
            catch (Exception ex)
            {
                LogService.Error("RefreshTokenAsync failed.\r\n" + ex, "RefreshToken");
            }
            finally
            {
                // Reset in finally so a failed request does not block later ones.
                Volatile.Write(ref _isTokenRefreshing, 0);
            }
        }

        /// <summary>
        /// A refresh is needed if Refresh is waiting for a token or the page's registered JS object
        /// asked for one; the JS flag is reset here so each request is served by one token event.
        /// </summary>
        private void OnUserTokenRefreshed(object obj)
        {
            bool isRequestRefreshToken = false;
            // Check if user not send token, and is not receive refresh.
            if (_browser != null)
            {
                JsAccountService accountService = _browser.GetRegisteredJsObject<JsAccountService>();
                if (accountService != null && accountService.IsRequestRefreshToken)
                {
                    isRequestRefreshToken = accountService.IsRequestRefreshToken;
                    accountService.IsRequestRefreshToken = false;
                }
            }

            // If token refreshed, but page is not request token, just ignore.
            if (!_isWaitTokenRefresh && !isRequestRefreshToken)
            {
                LogService.Info("Page not request new token, discard this message.", "OnUserTokenRefreshed");
                return;
            }

            LogService.Info("Waited token is come, begin refresh page.", "OnUserTokenRefreshed");

            _isWaitTokenRefresh = false;
            Refresh();
        }

        private void OnDealsLanguageChanged(string obj)
        {
            LogService.Info("Refresh page by langauge changed.", "OnDealsLanguageChanged");
            Refresh();
        }

        private void OnDealsGameLaunchClaimedEvent(DealsPaidGameClaimedData data)
        {
            // Refreshes only when the claim is for this widget's game entry.
            if (data.GameEntryID == this._gameEntryID)
            {
                LogService.Info(string.Format("Refresh reward page for game:{0}", data.GameEntryID), "OnDealsGameLaunchClaimedEvent");
                Refresh();
            }
        }

        #region Create Page Url

        /// <summary>
        /// Creates the requestion page url from the game reward widget url,
        /// adds color scheme and the API's account token to the url.
        /// </summary>
        /// <param name="gameRewardWidgetUrl">
        /// The requestion widget url to request the page from.
        /// </param>
        /// <param name="gameEntryID">
        /// The ID of the game entry.
        /// </param>
        /// <returns>
        /// The requestion page url with added color scheme and the API's account token.
        /// </returns>
        private string CreatePageUrl(string gameRewardWidgetUrl, Guid gameEntryID)
        {
            // Refresh never passes null here because it returns early on an empty URL.
            if (gameRewardWidgetUrl == null)
            {
                throw new ArgumentNullException("gameRewardWidgetUrl");
            }

            // trim it.
            gameRewardWidgetUrl = gameRewardWidgetUrl.Trim();

            // question mark.
            int questionMarkPos = gameRewardWidgetUrl.IndexOf('?');

            // add token
            var accountService = _accountService;
            var user = accountService.GetCurrentUser();

            string tokenStr = string.Empty;
            if (user != null)
            {
                // User ID and token are UTF-8 encoded and then base64 encoded, with null treated
                // as an empty string; with no current user the token pair is left out.
                string userIDBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(user.ID ?? string.Empty));
                string ixtelinTokenBase64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(user.Token ?? string.Empty));

                tokenStr = string.Format("From=cortex&Userid={0}&Token={1}", userIDBase64, ixtelinTokenBase64);
            }

            // build the query string
            string url = string.Empty;
            string urlQuery = string.Empty;
            if (questionMarkPos < 0)
            {
                url = gameRewardWidgetUrl;
            }
            else
            {
                if (questionMarkPos > 0)
                {
                    url = gameRewardWidgetUrl.Substring(0, questionMarkPos);
                }

                if (questionMarkPos < (gameRewardWidgetUrl.Length - 1))
                {
                    urlQuery = gameRewardWidgetUrl.Substring(questionMarkPos + 1);
                }
            }

            if (!string.IsNullOrEmpty(tokenStr))
            {
                // Query order is the existing query, then the token pair, theme, Version and
                // gmsGuid, each joined with '&'.
                urlQuery = string.IsNullOrEmpty(urlQuery) ? tokenStr : string.Format("{0}&{1}", urlQuery, tokenStr);
            }

            // Add color scheme.
            string theme = "theme=" + AppService.GetTheme().ToString().ToLowerInvariant();
            urlQuery = string.IsNullOrEmpty(urlQuery) ? theme : string.Format("{0}&{1}", urlQuery, theme);

            // Add cortex version.
            string version = "Version=" + Assembly.GetEntryAssembly().GetName().Version.ToString();
            urlQuery = string.IsNullOrEmpty(urlQuery) ? version : string.Format("{0}&{1}", urlQuery, version);

            // Append the gameEntryID.
            string gameEntryIDStr = "gmsGuid=" + gameEntryID.ToString("D");
            urlQuery = string.IsNullOrEmpty(urlQuery) ? gameEntryIDStr : string.Format("{0}&{1}", urlQuery, gameEntryIDStr);

            return string.Format("{0}?{1}", url, urlQuery);
        }
        #endregion

    }
}
