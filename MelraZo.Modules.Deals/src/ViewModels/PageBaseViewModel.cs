/*
 * Hosts a web page in an embedded Chromium browser and keeps it current. The page address is
 * either built from a relative path against the configured server, or taken from a full URL; both
 * forms get the user's credentials, theme and application version appended. Refresh is the single
 * entry point: initialization, theme, language, region, settings, token and network events all
 * funnel into it. Refresh defers itself while the page is inactive or the token is invalid, and
 * the matching event handler resumes it later. Scripts in the page can open dialogs here, and each
 * dialog's result is sent back into the page as a script call.
 */
using CefSharp;
using CefSharp.Wpf;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Modules.Deals.JsInteractions;
using MelraZo.Modules.Deals.Properties;
using MelraZo.Modules.Deals.Views;
using MelraZo.Toolkit.Controls;
using MelraZo.Toolkit.Interactivity;
using System;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace MelraZo.Modules.Deals.ViewModels
{
    public class PageBaseViewModel : PageBase, IJsDialog, IPageRefresh
    {
        #region Fields

        private IAccountService _accountService;
        private IDealsService _dealsService;
        private IIxtelinCenterService _ixtelinCenterService;

        /// <summary>
        /// Set when Refresh gave up for want of a valid token; OnUserTokenRefreshed clears it and
        /// retries the refresh.
        /// </summary>
        private bool _isWaitTokenRefresh;
        /// <summary>
        /// Set when Refresh was asked for while the page was inactive; OnIsActiveChanged clears it
        /// and runs the postponed refresh.
        /// </summary>
        private bool _isWaitActive;
        /// <summary>
        /// Interlocked flag (0 or 1) that lets only one RefreshTokenAsync call run at a time; it is
        /// an int because Interlocked needs one.
        /// </summary>
        private int _isTokenRefreshing;

        /// <summary>
        /// Relative path, with an optional query, that CreatePageUrl combines with the configured
        /// server; it is used only when _pageUrl is empty.
        /// </summary>
        private string _pagePath;
        /// <summary>
        /// Full page address; when it is non-empty it takes priority over _pagePath and only gets
        /// the extra query parameters appended.
        /// </summary>
        private string _pageUrl;
        private bool _isAddRegion;
        /// <summary>
        /// Must be assigned before Initialize, otherwise no load-error handler is attached and
        /// every Refresh only logs an error.
        /// </summary>
        private CefBrowser _browser;

        #endregion

        #region Constructor

        /// <summary>
        /// All handlers except the DialogClosedEvent one run on the UI thread, so they may touch
        /// the browser directly. The subscriptions last until Release removes them.
        /// </summary>
        public PageBaseViewModel(IAccountService accountService, IDealsService dealsService,
            IIxtelinCenterService ixtelinCenterService)
        {
            _accountService = accountService;
            _dealsService = dealsService;
            _ixtelinCenterService = ixtelinCenterService;

            // Starts from the service's current status, so the first change notification comes
            // only from later events or checks.
            IsNetworkUp = _ixtelinCenterService.IsNetworkUp;

            EventService.GetEvent<NetworkStatusChangedEvent>().Subscribe(OnNetworkStatusChanged, ThreadOption.UIThread);
            EventService.GetEvent<DialogClosedEvent>().Subscribe(OnDialogClosed);
            EventService.GetEvent<DealsLanguageChangedEvent>()
                        .Subscribe(OnDealsLanguageChanged, ThreadOption.UIThread);
            EventService.GetEvent<UserTokenRefreshedEvent>().Subscribe(OnUserTokenRefreshed, ThreadOption.UIThread);
            EventService.GetEvent<ThemeChangedEvent>().Subscribe(OnThemeChanged, ThreadOption.UIThread);
            EventService.GetEvent<DealsRegionChangedEvent>().Subscribe(OnDealsRegionChanged, ThreadOption.UIThread);
        }

        #endregion

        #region Properties

        public string PagePath
        {
            get { return _pagePath; }
            set { _pagePath = value; }
        }

        public string PageUrl
        {
            get { return _pageUrl; }
            set { _pageUrl = value; }
        }

        public bool IsAddRegion
        {
            get { return _isAddRegion; }
            set { _isAddRegion = value; }
        }

        public CefBrowser Browser
        {
            get { return _browser; }
            set { _browser = value; }
        }

        /// <summary>
        /// Always true, so the navigation layer may keep and reuse this instance instead of
        /// creating a new page each time.
        /// </summary>
        public override bool IsCache
        {
            get { return true; }
        }

        #region IsNetworkUp

        public const string IsNetworkUpPropertyName = "IsNetworkUp";

        private bool _isNetworkUp = true;

        public bool IsNetworkUp
        {
            get { return _isNetworkUp; }
            set
            {
                // Raises a change notification only on a real change, so repeated network events
                // with the same status do not disturb bindings.
                if (_isNetworkUp == value)
                {
                    return;
                }

                _isNetworkUp = value;
                OnPropertyChanged(IsNetworkUpPropertyName);
            }
        }

        #endregion

        #region IsDuringCheckNetworkStatus

        public const string IsDuringCheckNetworkStatusPropertyName = "IsDuringCheckNetworkStatus";

        private bool _isDuringCheckNetworkStatus;

        /// <summary>
        /// Read-only to bindings; it changes only through SetIsDuringCheckNetworkStatus, which also
        /// updates the command's enabled state.
        /// </summary>
        public bool IsDuringCheckNetworkStatus
        {
            get { return _isDuringCheckNetworkStatus; }
        }

        #endregion

        #region CheckNetworkStatusCommand

        private DelegateCommand _checkNetworkStatusCommand;

        public ICommand CheckNetworkStatusCommand
        {
            get
            {
                if (_checkNetworkStatusCommand == null)
                {
                    _checkNetworkStatusCommand = new DelegateCommand(CheckNetworkStatus, CanCheckNetworkStatus);
                }

                return _checkNetworkStatusCommand;
            }
        }

        /// <summary>
        /// Re-reads the network status on demand and reloads the page when the network is up. The
        /// command stays disabled for the duration, and the finally block re-enables it even when
        /// the check or the refresh throws.
        /// </summary>
        private void CheckNetworkStatus()
        {
            try
            {
                SetIsDuringCheckNetworkStatus(true);

                bool netStatus = _ixtelinCenterService.IsNetworkUp;
                IsNetworkUp = netStatus;

                if (netStatus)
                {
                    Refresh();
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringCheckNetworkStatus(false);
            }
        }

        private bool CanCheckNetworkStatus()
        {
            return !_isDuringCheckNetworkStatus;
        }

        /// <summary>
        /// Updates the flag before raising CanExecuteChanged, so CanCheckNetworkStatus already sees
        /// the new value when the command is queried again.
        /// </summary>
        private void SetIsDuringCheckNetworkStatus(bool isDuring)
        {
            _isDuringCheckNetworkStatus = isDuring;
            RaiseCheckNetworkStatusCanExecuteChanged();
            OnPropertyChanged(IsDuringCheckNetworkStatusPropertyName);
        }

        private void RaiseCheckNetworkStatusCanExecuteChanged()
        {
            if (_checkNetworkStatusCommand != null)
            {
                _checkNetworkStatusCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Override methods

        /// <summary>
        /// Always true, so an existing instance is reused for every navigation request to this
        /// view.
        /// </summary>
        public override bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // do nothing
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // do nothing
        }

        /// <summary>
        /// Hooks load errors first, so that a failure during the first load, which this Refresh
        /// starts, is also reported.
        /// </summary>
        public override void Initialize()
        {
            CefBrowser browser = Browser;
            if (browser != null)
            {
                browser.FrameLoadError += Browser_FrameLoadError;
            }

            Refresh();
        }

        /// <summary>
        /// Marshals onto the browser's dispatcher because script callbacks can arrive on another
        /// thread, and the dialog must be created on the UI thread. Requires Browser to be set.
        /// </summary>
        public void ShowDialog(string title, string url, Size size, bool isInline,
            InlineDialogStyles inlineDialogStyle)
        {
            _browser.Dispatcher.BeginInvoke(new Action(() => { ShowDialogInner(title, url, size, isInline, inlineDialogStyle); }));
        }

        public void SetResult(string result)
        {
        }

        public void CloseDialog(string result)
        {
        }

        public void SetSize(Size size)
        {
        }

        /// <summary>
        /// Loads or reloads the page, subject to guards that either postpone or drop the request.
        /// Inactive pages set _isWaitActive and retry on activation. A request made while the
        /// browser is loading is dropped, with no retry flag. On the first load (empty address) a
        /// missing or unavailable token sets _isWaitTokenRefresh and starts a token refresh, whose
        /// completion event retries.
        /// </summary>
        public override void Refresh()
        {
            if (_browser != null)
            {
                if (!IsActive)
                {
                    _isWaitActive = true;
                    LogService.Warn("This page is deactived, discard refresh.");
                    return;
                }

                if (_browser.IsLoading)
                {
                    LogService.Warn("Browser is loading, discard refresh.");
                    return;
                }

                // The token check runs only while no address has been loaded yet; later refreshes
                // go ahead and carry whatever token the current user holds.
                if (string.IsNullOrEmpty(_browser.Address))
                {
                    User user = _accountService.GetCurrentUser();
                    if (user == null || !user.IsTokenAvailable)
                    {
                        _isWaitTokenRefresh = true;
                        LogService.Warn("User token invalid, discard refresh.");
                        // Token is invalid, call refresh token to get new token.
                        RefreshToken();
                        return;
                    }
                }

                // The URL is rebuilt on every refresh, so it always reflects the current token,
                // theme and version, as well as the server from the current settings.
                string url;
                if (!string.IsNullOrEmpty(_pageUrl))
                {
                    url = InvalidPageUrl(_pageUrl, _isAddRegion);
                }
                else
                {
                    url = CreatePageUrl(_pagePath);
                }

                ICommand stopCommand = _browser.StopCommand;
                // Any pending load is stopped before the new navigation, so an older response
                // cannot end up replacing the new one.
                if (_browser.GetBrowser() != null && stopCommand != null && stopCommand.CanExecute(null))
                {
                    stopCommand.Execute(null);
                }

                // A changed URL (for example after a token or theme change) is loaded by assigning
                // it; an identical URL is reloaded through the refresh command instead.
                if (!string.Equals(url, _browser.Address))
                {
                    _browser.Address = url;
                }
                else
                {
                    ICommand refreshCommand = _browser.RefreshCommand;
                    if (refreshCommand != null && refreshCommand.CanExecute(null))
                    {
                        refreshCommand.Execute(null);
                    }
                }

                LogService.Info(string.Format("Refresh page: {0}",
                    !string.IsNullOrEmpty(_pageUrl) ? _pageUrl : _pagePath));
            }
            else
            {
                LogService.Error("_browser is null.");
            }
        }

        /// <summary>
        /// Undoes the constructor's subscriptions and the Initialize hook, then disposes the
        /// browser; the instance should not be refreshed after this.
        /// </summary>
        public override void Release()
        {
            EventService.GetEvent<DealsLanguageChangedEvent>().Unsubscribe(OnDealsLanguageChanged);
            EventService.GetEvent<NetworkStatusChangedEvent>().Unsubscribe(OnNetworkStatusChanged);
            EventService.GetEvent<DialogClosedEvent>().Unsubscribe(OnDialogClosed);
            EventService.GetEvent<UserTokenRefreshedEvent>().Unsubscribe(OnUserTokenRefreshed);
            EventService.GetEvent<ThemeChangedEvent>().Unsubscribe(OnThemeChanged);
            EventService.GetEvent<DealsRegionChangedEvent>().Unsubscribe(OnDealsRegionChanged);

            CefBrowser browser = _browser;
            if (browser != null)
            {
                browser.FrameLoadError -= Browser_FrameLoadError;
                browser.Dispose();
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Republishes browser load failures as an application event, marking whether the failed
        /// URL contains the achievements path. An empty or null AchievementsPath makes Contains
        /// match every URL, so every failure is then marked as achievements.
        /// </summary>
        private void Browser_FrameLoadError(object sender, MelraZo.Toolkit.Controls.FrameLoadErrorEventArgs e)
        {
            Settings settings = Settings.Default;

            // Null-coalescing keeps Contains from throwing when either the failed URL or the
            // setting is null.
            bool isAchievements =
                (e.FailedUrl ?? string.Empty).Contains(settings.AchievementsPath ?? string.Empty);
            DealsWebPageLoadErrorData data = new DealsWebPageLoadErrorData(e.ErrorText, e.FailedUrl,
                isAchievements);
            EventService.GetEvent<DealsWebPageLoadErrorEvent>().Publish(data);
        }

        /// <summary>
        /// Fire-and-forget refresh of the user's token. CompareExchange sets the flag from 0 to 1
        /// and returns the old value, so a second caller that sees 1 returns at once. Failures are
        /// only logged. The page reloads later through UserTokenRefreshedEvent, not through this
        /// method.
        /// </summary>
        private async void RefreshToken()
        {
            if (Interlocked.CompareExchange(ref _isTokenRefreshing, 1, 0) == 1)
            {
                LogService.Info("Token is during refresh, discard this request.");
                return;
            }

            try
            {
                LogService.Info("Call RefreshTokenAsync.");
                await _accountService.RefreshTokenAsync();
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("RefreshTokenAsync failed.\r\n{0}", ex));
            }
            finally
            {
                // Resetting in finally lets the next request through even when the refresh threw.
                Interlocked.Exchange(ref _isTokenRefreshing, 0);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Runs the refresh that Refresh postponed while the page was inactive, and clears the flag
        /// first so it runs only once per postponement.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            if (IsActive && _isWaitActive)
            {
                LogService.Info("Wait active success, call refresh.");
                _isWaitActive = false;
                Refresh();
            }
        }

        private void OnThemeChanged(ThemeNames obj)
        {
            LogService.Info(string.Format("Theme changed: {0}, refresh page.", obj));
            Refresh();
        }

        /// <summary>
        /// Reacts only to refreshes this page asked for: either Refresh set _isWaitTokenRefresh, or
        /// the page's script bridge set IsRequestRefreshToken. Both flags are cleared before
        /// reloading, so one token event causes at most one reload.
        /// </summary>
        private void OnUserTokenRefreshed(object obj)
        {
            bool isRequestRefreshToken = false;

            if (_browser != null)
            {
                JsAccountService jsBridge = _browser.GetRegisteredJsObject<JsAccountService>();
                if (jsBridge != null && jsBridge.IsRequestRefreshToken)
                {
                    isRequestRefreshToken = jsBridge.IsRequestRefreshToken;
                    jsBridge.IsRequestRefreshToken = false;
                }
            }

            if (!_isWaitTokenRefresh && !isRequestRefreshToken)
            {
                LogService.Info("Page not request new token, discard this message.");
                return;
            }

            LogService.Info("Waited token is come, begin refresh page.");

            _isWaitTokenRefresh = false;
            Refresh();
        }

        /// <summary>
        /// Reloads only when the region embedded in the current host differs, ignoring case, from
        /// the new one. If the region cannot be read (no browser, empty or unparsable address,
        /// unknown host), nothing happens.
        /// </summary>
        private void OnDealsRegionChanged(string newRegion)
        {
            string currentRegion = GetCurrentAddressRegion();

            if (string.IsNullOrEmpty(currentRegion))
            {
                LogService.Info("Get current region failed, no need refresh.");
                return;
            }

            if (!string.Equals(newRegion, currentRegion, StringComparison.InvariantCultureIgnoreCase))
            {
                LogService.Info(string.Format("Refresh page by region update:new:{0}, old:{1}",
                    newRegion, currentRegion));
                Refresh();
            }
        }

        private void OnDealsLanguageChanged(string obj)
        {
            LogService.Info("Refresh page by language update.");
            Refresh();
        }

        /// <summary>
        /// Records the new status. When the network comes back, it reloads only a page whose last
        /// load failed; a page that loaded correctly is left as it is.
        /// </summary>
        protected void OnNetworkStatusChanged(bool isNetworkUp)
        {
            IsNetworkUp = isNetworkUp;
            if (isNetworkUp)
            {
                LogService.Info("Network status change to up.");
            }
            else
            {
                LogService.Info("Network status change to down, return.");
                return;
            }

            if (_browser == null)
            {
                LogService.Warn("Browser is null, return.");
                return;
            }

            if (!_browser.IsLoadError)
            {
                LogService.Info("Current page load correctly, return.");
                return;
            }

            LogService.Info("Refresh page that load failed.");
            Refresh();
        }

        /// <summary>
        /// Handles the application-wide dialog-closed event; only the dialog whose content contract
        /// is "Settings" triggers a reload, since settings can change the URL parameters.
        /// </summary>
        private void OnDialogClosed(DialogInfo dialogInfo)
        {
            if (dialogInfo.ContentContract == "Settings")
            {
                LogService.Info("Refresh page by settings update.");
                Refresh();
            }
        }

        #endregion

        /// <summary>
        /// Fills the notification with the page's request and substitutes 300 by 200 for a zero
        /// width or height. Exceptions are logged rather than passed back to the script caller.
        /// </summary>
        private void ShowDialogInner(string title, string url, Size size, bool isInline,
            InlineDialogStyles inlineDialogStyle)
        {
            try
            {
                JsDialogNotification notification = new JsDialogNotification();
                notification.Title = title;
                notification.Url = url;
                notification.Width = size.Width;
                notification.Height = size.Height;
                if (notification.Width == 0)
                {
                    notification.Width = 300;
                }

                if (notification.Height == 0)
                {
                    notification.Height = 200;
                }

                // Both branches pass OnDialogClosed(JsDialogNotification) as the callback, so the
                // page receives the result however the dialog was shown.
                if (isInline)
                {
                    DialogService.ShowInline<JsDialogNotification>(typeof(DialogView).FullName,
                        HorizontalAlignment.Center, VerticalAlignment.Center,
                        inlineDialogStyle, notification, OnDialogClosed);
                }
                else
                {
                    DialogService.Show<JsDialogNotification>(typeof(DialogView), WindowStartupLocation.CenterOwner,
                        notification, OnDialogClosed);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Sends the dialog result to the page's script function. A null result becomes a cancel
        /// action, so the page is always told that the dialog closed. Script errors are only
        /// logged.
        /// </summary>
        private void OnDialogClosed(JsDialogNotification nofication)
        {
            string result = nofication.Result ?? "{'action':'cancel'}";
            string script;

            script = string.Format("CortexTOJS.dialogClosed({0});", ToScriptArgument(result));

            try
            {
                if (_browser != null)
                {
                    _browser.ExecuteJs(script);
                }
            }
            catch (Exception ex)
            {
                LogService.Warn(ex.ToString());
            }
        }

        /// <summary>
        /// Turns the result into a script literal. Valid JSON is passed through in compact form, so
        /// the page gets an object; Json.NET also accepts the single-quoted default and re-emits it
        /// with double quotes. Any other text is serialized as a quoted JSON string, so arbitrary
        /// text cannot break the generated script.
        /// </summary>
        private static string ToScriptArgument(string result)
        {
            try
            {
                return JToken.Parse(result).ToString(Formatting.None);
            }
            catch (JsonReaderException)
            {
                return JsonConvert.SerializeObject(result);
            }
        }

        /// <summary>
        /// Reads the region from the current host as the part in front of the configured server
        /// host. If the configured host is H and the address host is "uk." followed by H, findIndex
        /// is 3 and the result is "uk". A host that begins with H gives index 0 and the default
        /// "US". A host that does not contain H gives null.
        /// </summary>
        private string GetCurrentAddressRegion()
        {
            if (_browser == null || string.IsNullOrEmpty(_browser.Address))
            {
                LogService.Warn("Browser is null or address is empty.");
                return null;
            }

            Uri uri = null;
            try
            {
                uri = new Uri(_browser.Address);
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Create Uri for address failed.\r\n{0}", ex));
                return null;
            }

            const string protocolOffsetString = "://";

            Settings settings = Settings.Default;

            string server;
            // Achievements pages live on the reward server, so their host must be matched against
            // RewardServer; the match is a case-insensitive prefix test on path and query.
            if (!string.IsNullOrEmpty(settings.AchievementsPath) &&
                !string.IsNullOrEmpty(uri.PathAndQuery) &&
                uri.PathAndQuery.StartsWith(settings.AchievementsPath, StringComparison.OrdinalIgnoreCase))
            {
                server = settings.RewardServer ?? string.Empty;
            }
            else
            {
                server = settings.Server ?? string.Empty;
            }

            string hostString = server;
            // Strips any scheme prefix so that only the host part is searched for; a server
            // setting without "://" is used unchanged.
            int offset = server.IndexOf(protocolOffsetString);
            if (offset >= 0)
            {
                hostString = server.Substring(offset + protocolOffsetString.Length);
            }

            string addressHost = uri.Host;
            int findIndex = addressHost.IndexOf(hostString, StringComparison.InvariantCultureIgnoreCase);
            if (findIndex < 0)
            {
                LogService.Warn(string.Format("Not support host:{0}", addressHost));
                return null;
            }

            if (findIndex < 1)
            {
                return "US";
            }

            // findIndex - 1 drops the dot that separates the region label from the server host.
            return addressHost.Substring(0, findIndex - 1).ToLowerInvariant();
        }

        /// <summary>
        /// Builds a full URL from a relative path. The path is split at its first '?'; then
        /// credentials, theme and version are appended to the query in that order, and the server
        /// comes from settings. For example, "list?c=1" gives path "list" and query
        /// "c=1&amp;From=cortex&amp;Userid=…&amp;Token=…&amp;AccessToken=…&amp;theme=…&amp;Version=…".
        /// </summary>
        private string CreatePageUrl(string pagePath)
        {
            pagePath = pagePath ?? string.Empty;

            Settings settings = Settings.Default;

            string query, path;
            pagePath = pagePath.Trim();
            int index = pagePath.IndexOf('?');

            #region Credentials

            User user = _accountService.GetCurrentUser();
            string credentials = string.Empty;
            if (user != null)
            {
                // Each credential is Base64 of its UTF-8 bytes; null values become empty strings,
                // whose Base64 is empty.
                string userIDBase64 =
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(user.ID ?? string.Empty));
                string ixtelinTokenBase64 =
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(user.Token ?? string.Empty));
                string accessTokenBase64 =
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(user.AccessToken ?? string.Empty));

                credentials = string.Format("From=cortex&Userid={0}&Token={1}&AccessToken={2}",
                    userIDBase64, ixtelinTokenBase64, accessTokenBase64);
            }

            #endregion

            path = string.Empty;
            query = string.Empty;
            if (index < 0)
            {
                path = pagePath;
            }
            else
            {
                // A leading '?' gives an empty path, and a trailing '?' gives an empty query, so
                // neither Substring call runs out of range.
                if (index > 0)
                {
                    path = pagePath.Substring(0, index);
                }

                if (index < pagePath.Length - 1)
                {
                    query = pagePath.Substring(index + 1);
                }
            }

            #region ViewModel Credentials

            if (!string.IsNullOrEmpty(credentials))
            {
                // Each block below appends with '&' only when the query already has content, so
                // the query never starts with a stray separator.
                query = string.IsNullOrEmpty(query) ? credentials : string.Format("{0}&{1}", query, credentials);
            }

            #endregion

            #region Theme

            string themeString = "theme=" + AppService.GetTheme().ToString().ToLowerInvariant();
            query = string.IsNullOrEmpty(query) ? themeString : string.Format("{0}&{1}", query, themeString);

            #endregion

            #region Version

            string versionString = "Version=" + Assembly.GetEntryAssembly().GetName().Version;
            query = string.IsNullOrEmpty(query) ? versionString : string.Format("{0}&{1}", query, versionString);

            #endregion

            /*
             * Use the reward server if the path is the achievements path.
             */
            string serverAddress;
            // Compares the whole trimmed pagePath, query included, against AchievementsPath; a
            // path with an extra query therefore goes to Server, unlike the prefix test in
            // GetCurrentAddressRegion.
            if (string.Equals(pagePath, settings.AchievementsPath, StringComparison.OrdinalIgnoreCase))
            {
                serverAddress = settings.RewardServer ?? string.Empty;
            }
            else
            {
                serverAddress = settings.Server ?? string.Empty;
            }

            string scheme = string.Empty;
            string host = serverAddress;
            const string protocolOffsetString = "://";
            int offset = serverAddress.IndexOf(protocolOffsetString);
            // The scheme is taken only when text precedes "://", whereas the host is cut after
            // "://" even at index 0; without "://" the whole setting is treated as the host and
            // the scheme stays empty.
            if (offset > 0)
            {
                scheme = serverAddress.Substring(0, offset);
            }

            if (offset >= 0)
            {
                host = serverAddress.Substring(offset + protocolOffsetString.Length);
            }

            // UriBuilder joins the parts and places a '?' before a non-empty query.
            UriBuilder builder = new UriBuilder
            {
                Scheme = scheme,
                Host = host,
                Path = path,
                Query = query
            };

            return builder.ToString();
        }

        /// <summary>
        /// Appends the same credentials, theme and version parameters to a full URL given by the
        /// caller, without parsing or replacing the query it already has. Parameters already
        /// present in pageUrl are not removed, so a name can appear twice.
        /// </summary>
        private string InvalidPageUrl(string pageUrl, bool isAddRegion)
        {
            string url = pageUrl;
            string invalidParameters;
            #region Credentials

            User user = _accountService.GetCurrentUser();
            string credentials = string.Empty;
            if (user != null)
            {
                string userIDBase64 =
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(user.ID ?? string.Empty));
                string ixtelinTokenBase64 =
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(user.Token ?? string.Empty));
                string accessTokenBase64 =
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(user.AccessToken ?? string.Empty));

                credentials = string.Format("From=cortex&Userid={0}&Token={1}&AccessToken={2}",
                    userIDBase64, ixtelinTokenBase64, accessTokenBase64);
            }

            #endregion

            invalidParameters = credentials;

            #region Theme

            string themeString = "theme=" + AppService.GetTheme().ToString().ToLowerInvariant();
            invalidParameters = string.IsNullOrEmpty(invalidParameters)
                ? themeString
                : string.Format("{0}&{1}", invalidParameters, themeString);

            #endregion

            #region Version

            string versionString = "Version=" + Assembly.GetEntryAssembly().GetName().Version;
            invalidParameters = string.IsNullOrEmpty(invalidParameters)
                ? versionString
                : string.Format("{0}&{1}", invalidParameters, versionString);

            #endregion

            // Three cases: for "p?a=1" a '&' joins the parameters, for "p?" they follow directly,
            // and for "p" a '?' is inserted first.
            int index = url.IndexOf('?');
            if (index >= 0)
            {
                if (index < url.Length - 1)
                {
                    url = string.Format("{0}&{1}", url, invalidParameters);
                }
                else
                {
                    url += invalidParameters;
                }
            }
            else
            {
                url = string.Format("{0}?{1}", url, invalidParameters);
            }

            return url;
        }

        #endregion
    }
}
