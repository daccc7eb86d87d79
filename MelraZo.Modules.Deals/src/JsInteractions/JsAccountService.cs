/*
 * Connects a web page shown in a CefBrowser to the app's account services. The page calls these
 * methods with JSON argument strings. Each call either publishes an event through EventService or
 * starts third-party sign-in. Sign-in results go back to the page by running a JavaScript function
 * the page named, inside the same browser. Steam uses IThirdpartAccountService directly, while
 * other platforms open a login dialog whose close handler reports the result. Work that shows UI
 * is moved onto the browser's Dispatcher thread.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Windows;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Deals;
using MelraZo.Modules.Deals.ViewModels;
using MelraZo.Modules.Deals.Views;
using MelraZo.Toolkit.Controls;
using MelraZo.Toolkit.Interactivity;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Modes;

namespace MelraZo.Modules.Deals.JsInteractions
{
    public class JsAccountService : IJsAccountService
    {
        //
        // public property
        //

        public JsUser CurrentUser
        {
            get
            {
                // Each read calls GetCurrentUser again and wraps the result in a new JsUser, so
                // two reads return two separate wrappers.
                var source = _accountService.GetCurrentUser();
                return new JsUser { Source = source };
            }
        }

        public bool IsRequestRefreshToken
        {
            get { return _isRequestRefreshToken; }
            set { _isRequestRefreshToken = value; }
        }

        /// <summary>
        /// Because the method is async void, the caller cannot observe failures, so any exception
        /// from RefreshTokenAsync is caught and logged here. The flag is set before the await and
        /// is never cleared in this class.
        /// </summary>
        public async void RefreshToken()
        {
            try
            {
                _isRequestRefreshToken = true;
                await _accountService.RefreshTokenAsync();
            }
            catch (Exception exception)
            {
                LogService.Error(exception.ToString());
            }
        }
        /// <summary>
        /// Expects args such as {"platform":"steam","callback":"auth.done"}. Empty args, a null
        /// browser or unparsable JSON are only logged, and the page's callback is not called.
        /// </summary>
        public void ThirdpartyAuthenticate(string args)
        {
            if (_browser == null)
            {
                LogService.Error("_browser is null");
                return;
            }
            if (string.IsNullOrEmpty(args))
            {
                LogService.Error("args can not be null or empty");
                return;
            }

            //
            // parse args
            // 
            string platform;
            string callback;
            try
            {
                // If a key is missing, its value stays null, and ThirdpartyAuthenticateInner
                // rejects it.
                dynamic json = JObject.Parse(args);
                platform = (string)json.platform;
                callback = (string)json.callback;
            }
            catch (Exception exception)
            {
                LogService.Error(string.Format("Parse args failed, args={0}\r\n{1}", args, exception));
                return;
            }

            //
            // ThirdpartyAuthenticateInner
            // 
            if (_browser.Dispatcher.CheckAccess())
                ThirdpartyAuthenticateInner(platform, callback);
            else
                _browser.Dispatcher.BeginInvoke(new Action(() => ThirdpartyAuthenticateInner(platform, callback)));
        }

        public void OnAuthenticationFailed(string args)
        {
            _browser.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var settings = Properties.Settings.Default;
                    // If AchievementsPath is null or empty, Contains of an empty string returns
                    // true, so every url counts as an achievements page.
                    var url = (_browser == null ? null : _browser.Address) ?? string.Empty;
                    var isAchievementsPath = url.Contains(settings.AchievementsPath ?? string.Empty);

                    var e = new DealsWebPageAuthenticationFailedData(url, isAchievementsPath);
                    EventService.GetEvent<DealsWebPageAuthenticationFailedEvent>().Publish(e);
                    LogService.Warn(string.Format("Deals authentication failed, url={0}", url));
                }));
        }

        public void RefreshUserZSilverNotification()
        {
            // Published with a null payload, so this works only as a signal.
            EventService.GetEvent<DealsInvalidRewardsNotificationEvent>().Publish(null);
        }

        public void OnUserClaimingZSilverReward(string args)
        {
            if (string.IsNullOrEmpty(args))
            {
                LogService.Error("args can not be null or empty");
                return;
            }

            int id = 0;
            try
            {
                var json = JObject.Parse(args);
                // Any exception from parsing or reading "id" is logged and ends the method, so no
                // event goes out with a made-up id.
                id = json["id"].ToInt();
            }
            catch (Exception exception)
            {
                LogService.Error(string.Format("Parse args failed, args={0}\r\n{1}", args, exception));
                return;
            }

            EventService.GetEvent<DealsClaimingDailyLoginEvent>().Publish(id);
        }

        public void OnUserClaimedZSilverReward(string args)
        {
            if (string.IsNullOrEmpty(args))
            {
                LogService.Error("args can not be null or empty");
                return;
            }

            int id = 0;
            try
            {
                var json = JObject.Parse(args);
                id = json["id"].ToInt();
            }
            catch (Exception exception)
            {
                LogService.Error(string.Format("Parse args failed, args={0}\r\n{1}", args, exception));
                return;
            }

            // The rewards notification is invalidated before the claimed event is published, in
            // that order.
            EventService.GetEvent<DealsInvalidRewardsNotificationEvent>().Publish(null);
            EventService.GetEvent<DealsClaimedDailyLoginEvent>().Publish(id);
        }

        //
        // constructor
        // 

        public JsAccountService(CefBrowser browser)
        {
            // The account service is resolved once here and reused by CurrentUser and
            // RefreshToken.
            _accountService = IocService.GetInstance<IAccountService>();
            _browser = browser;
        }

        //
        // private method
        // 

        private async void ThirdpartyAuthenticateInner(string platform, string callback)
        {
            #region Argument check

            // A missing platform or callback is only logged, and the page gets no callback at all.
            if (string.IsNullOrEmpty(platform))
            {
                LogService.Error("platform is null or empty");
                return;
            }
            if (string.IsNullOrEmpty(callback))
            {
                LogService.Error("callback is null or empty");
                return;
            }

            #endregion

            GamePlatforms gamePlatform;
            // The match ignores case, so "steam" and "STEAM" both give Steam. Enum.TryParse also
            // accepts numeric text such as "1".
            if (!Enum.TryParse(platform, true, out gamePlatform))
            {
                LogService.Error(string.Format("platform={0} not support", platform));
                InvokeCallbackWithFailedParameters(callback);
                return;
            }

            if (gamePlatform == GamePlatforms.Steam)
            {
                //
                // Steam auth
                // 

                try
                {
                    // 
                    // Get an account and login
                    // 
                    var service = IocService.GetInstance<IThirdpartAccountService>();
                    // This return skips the callback, so the page is left waiting.
                    if (service == null)
                    {
                        LogService.Error("Get IThirdpartAccountService failed.");
                        return;
                    }

                    // An existing Steam account is reused, and a login is started only when none
                    // is found. If LoginAsync returns null, reading UserID throws, and the catch
                    // below reports a failure.
                    var account = await service.GetAccountAsync(ThirdpartPlatforms.Steam);
                    if (account == null)
                        account = await service.LoginAsync(ThirdpartPlatforms.Steam);

                    InvokeCallback(callback, BuildSuccessParameters(account.UserID, platform));
                }
                catch (Exception exception)
                {
                    LogService.Error(string.Format("Login Steam failed.\r\n{0}", exception));
                    InvokeCallbackWithFailedParameters(callback);
                }
            }
            else
            {
                // 
                // Login platform
                // 
                var notification = new PlatformLoginNotification { Platform = gamePlatform, OriginalPlatform = platform };
                // The dialog closes later, and its handler sends the result to the page's
                // callback.
                DialogService.Show(typeof(StandardPlatformLoginView),
                    WindowStartupLocation.CenterOwner, notification,
                    n => OnThirdpartyLoginViewClosed(n, callback));
            }
        }

        private void OnThirdpartyLoginViewClosed(PlatformLoginNotification notification, string callback)
        {
            // An empty UserID means no login took place, so the failure JSON is sent.
            // OriginalPlatform returns the platform text exactly as the page sent it, not the enum
            // name.
            if (!string.IsNullOrEmpty(notification.UserID))
                InvokeCallback(callback, BuildSuccessParameters(notification.UserID, notification.OriginalPlatform));
            else
                InvokeCallbackWithFailedParameters(callback);
        }

        private static string BuildSuccessParameters(object userID, string platform)
        {
            // For userID 42 and platform "steam" this returns
            // {"isSuccess":true,"userID":"42","platform":"steam"}.
            return JsonConvert.SerializeObject(new { isSuccess = true, userID = Convert.ToString(userID), platform = platform });
        }

        private void InvokeCallbackWithFailedParameters(string callback)
        {
            InvokeCallback(callback, @"{ ""isSuccess"":false }");
        }

        /// <summary>
        /// A callback the page names, such as "done" or "auth.done"; any other text is not run.
        /// </summary>
        internal const string CallbackNamePattern = @"^[A-Za-z_$][\w$]*(\.[A-Za-z_$][\w$]*)*\z";

        /// <summary>
        /// Only a dotted chain of identifiers passes the pattern. For example, "auth.done" and
        /// "$cb" match, but "alert(1)" or "a;b" are logged and dropped.
        /// </summary>
        private void InvokeCallback(string callback, string parameters)
        {
            if (!Regex.IsMatch(callback, CallbackNamePattern))
            {
                LogService.Error(string.Format("callback is not a function name, callback={0}", callback));
                return;
            }
            // For example, "auth.done" with failure parameters becomes auth.done({
            // "isSuccess":false });.
            string script = callback + "(" + parameters + ");";
            // With no browser, nothing runs and nothing is logged.
            if (_browser != null)
            {
                try
                {
                    _browser.ExecuteJs(script);
                }
                catch (Exception exception)
                {
                    LogService.Error(string.Format("Call browser js failed.\r\n{0}", exception));
                }
            }
        }
        
        //
        // private field
        // 

        private IAccountService _accountService;
        /// <summary>
        /// Set in the constructor and used both to run scripts and to reach the Dispatcher.
        /// </summary>
        private CefBrowser _browser;
        /// <summary>
        /// Exposed through IsRequestRefreshToken, and set to true by RefreshToken.
        /// </summary>
        private bool _isRequestRefreshToken;
    }
}
