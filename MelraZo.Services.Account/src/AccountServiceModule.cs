/*
 * Connects the account services to the host module's lifecycle. MEF passes four services to the
 * constructor, which stores them. InitializeBeforeLogin starts the center service. InitializeEx
 * subscribes to language changes, starts DAU counting and then initializes the systray, update and
 * notification services; each runs in its own try/catch, so one failure does not stop the next.
 * Login refreshes notifications and logout clears them. PreRelease stops DAU counting and Release
 * removes the language handler.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Ixtelin.Toolkit.Language;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Modularity;
using MelraZo.Interfaces.Account;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// 用户服务模块
    /// </summary>
    [ModuleExport(typeof(AccountServiceModule))]
    public class AccountServiceModule : IMelraZoModule
    {
        #region Init

        /// <summary>
        /// MEF calls this constructor during composition. The four services are kept in fields so
        /// the lifecycle methods below can use them.
        /// </summary>
        [ImportingConstructor]
        public AccountServiceModule(IIxtelinCenterService ixtelinCenterService, IIxtelinNotificationService ixtelinNotificationService,
            IIxtelinUpdateService ixtelinUpdateService, IAccountService accountService)
        {
            _ixtelinCenterService = ixtelinCenterService;
            _ixtelinNotificationService = ixtelinNotificationService;
            _updateService = ixtelinUpdateService;
            _accountService = accountService;
        }

        public void Initialize()
        {

        }

        /// <summary>
        /// Only the center service starts before login. The systray, update and notification
        /// services wait for InitializeEx.
        /// </summary>
        public void InitializeBeforeLogin()
        {
            _ixtelinCenterService.Initialize();
        }

        public async Task InitializeEx()
        {
            // Release removes this subscription, so the two calls are a pair. Each extra
            // InitializeEx call without a Release attaches one more handler.
            LanguageService.Resource.LanguageChanged += LanguageService_LanguageChanged;

            _accountService.StartCountDAU();

            try
            {
                await _ixtelinCenterService.InitializeSystray();
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("InitializeSystray failed.\r\n{0}", ex));

                // Only a systray failure goes to the crash reporter, with a flag for whether the
                // exception involves an SDK exception. Update and notification failures are only
                // logged.
                var isContainsSDKException = AccountSDKException.IsContainsSDKException(ex);

                CrashReporter.Default.SendReport(ex, isContainsSDKException);
            }

            try
            {
                await _updateService.InitializeAsync();
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Initialize UpdateService failed.\r\n{0}", ex));
            }

            try
            {
                await _ixtelinNotificationService.InitializeAsync();
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Initialize NotificationService failed.\r\n{0}", ex));
            }
        }

        #endregion

        #region UnLoad

        /// <summary>
        /// DAU counting was started in InitializeEx. This stops it, and the method returns null
        /// whatever canConfirm is.
        /// </summary>
        public string PreRelease(bool canConfirm)
        {
            _accountService.StopCountDAU();
            return null;
        }

        public string PreUserLogout(bool canConfirm)
        {
            return null;
        }

        public Task Release()
        {
            LanguageService.Resource.LanguageChanged -= LanguageService_LanguageChanged;
            return Task.FromResult<object>(null);
        }

        public Task UserLoggedOut()
        {
            _ixtelinNotificationService.Clear();
            return Task.FromResult<object>(null);
        }

        public async Task UserLoggedIn()
        {
            await _ixtelinNotificationService.RefreshAsync();
        }
        #endregion

        /// <summary>
        /// The new tag is first saved to the user config outside the try block. The service
        /// language is then set only when it differs ignoring case, so "en-US" against "en-us"
        /// makes no call.
        /// </summary>
        async void LanguageService_LanguageChanged(object sender, Ixtelin.Language.LanguageChangedEventArgs e)
        {
            await Task.Run(() =>
            {
                var config = UserConfig.Instance;
                config.Language = e.LanguageTag;
                config.Save();

                try
                {
                    // The account service is looked up in the container here instead of using the
                    // injected field. A null result is logged, not thrown.
                    var accountService = IocService.GetInstance<IAccountService>();
                    if (accountService != null)
                    {
                        if (!string.Equals(accountService.GetServiceLanguage(), e.LanguageTag, StringComparison.InvariantCultureIgnoreCase))
                        {
                            accountService.SetServiceLanguage(e.LanguageTag);
                            LogService.Info(string.Format("Set Service language success: tag={0}", e.LanguageTag));
                        }
                    }
                    else
                    {
                        LogService.Error("Get IAccountService failed.");
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error(string.Format("Set Service language failed.\r\n{0}", ex));
                }
            });
        }

        #region Import

        private IIxtelinCenterService _ixtelinCenterService;
        private IIxtelinNotificationService _ixtelinNotificationService;
        private IIxtelinUpdateService _updateService;
        private IAccountService _accountService;
        #endregion
    }
}
