/*
 * Puts the shared account manager client behind IAccountService. Profile, language, theme,
 * settings, feedback and token calls run on thread-pool tasks, and their errors are logged and
 * wrapped in AccountSDKException. Client events become app-wide events published through
 * EventService. Login, logout and settings sync each use a ManualResetEventSlim gate that starts
 * set: a call resets it, starts the operation and waits until the client's completion callback
 * stores the outcome and sets it again, so concurrent callers share the one in flight. Once a
 * login leaves a current user, its account goes to storage, activation and the token provider, and
 * default config files are copied for that user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Ixtelin.AccountManager;
using Ixtelin.ActionService;
using Ixtelin.Common.Storage;

using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;

using CommonPaths = MelraZo.Common.Common.CommonPaths;
using IniFileHelper = MelraZo.Common.Common.IniFileHelper;
using UserProfile = MelraZo.Interfaces.Account.Model.UserProfile;


namespace MelraZo.Services.Account {
    /// <summary>
    /// Exported as a shared composition part, so every importer gets one instance, and the current
    /// user and all three gates are shared by all callers.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IAccountService))]
    public class AccountService : IAccountService {

        /// <summary>
        /// Backing field for CurrentUser; the login tail, its token lambdas and the avatar task
        /// read or change it directly, without going through the setter.
        /// </summary>
        private User currentUser;
        /// <summary>
        /// Each busy flag is true while its gate is reset, that is, from the start of an operation
        /// until its completion callback runs or its start fails.
        /// </summary>
        public bool IsLogging { get { return !this._loginResetEvent.IsSet; } }

        public bool IsLoggingOut { get { return !this._logoutResetEvent.IsSet; } }

        public bool IsSettingSyncing { get { return !this._syncResetEvent.IsSet; } }

        public bool IsBusy { get { return IsLogging || IsLoggingOut || IsSettingSyncing; } }

        /// <summary>
        /// The setter also copies the account and ID into CommonPaths, so per-user paths follow
        /// whichever user was assigned last.
        /// </summary>
        public User CurrentUser {
            get {
                return this.currentUser;
            }

            set {
                this.currentUser = value;
                CommonPaths.CurrentUserAccount = this.currentUser.Account;
                CommonPaths.CurrentUserID = this.currentUser.ID;
            }
        }

        /// <summary>
        /// The composition container passes in the activation service. Any failure while getting
        /// the client or attaching its handlers is rethrown as AccountSDKException, so the part
        /// cannot be built.
        /// </summary>
        [ImportingConstructor]
        public AccountService(IActivationService activeService) {
            try {
                this._accountManagerClient = NatashaClients.Instance.AccountManagerClient;

                this._accountManagerClient.LoginComplete += this._accountManagerClient_LoginComplete;
                this._accountManagerClient.LogoutStarted += this._accountManagerClient_LogoutStarted;
                this._accountManagerClient.LogoutComplete += this._accountManagerClient_LogoutComplete;
                this._accountManagerClient.UserProfileUpdated += this._accountManagerClient_UserProfileUpdated;
                this._accountManagerClient.UILanguageChanged += this._accountManagerClient_UILanguageChanged;
                this._accountManagerClient.GlobalSettingChanged += this._accountManagerClient_GlobalSettingChanged;
                this._accountManagerClient.UIThemeChanged += this._accountManagerClient_UIThemeChanged;
            } catch (Exception e) {
                throw new AccountSDKException(e);
            }

            this.activationService = activeService;

            // Created in the set state, so the first login, logout or sync finds IsSet true and
            // starts an operation instead of waiting.
            this._loginResetEvent = new ManualResetEventSlim(true);
            this._logoutResetEvent = new ManualResetEventSlim(true);
            this._syncResetEvent = new ManualResetEventSlim(true);
        }

        /// <summary>
        /// A read-modify-write on one pool thread: it fetches the client's current profile, copies
        /// userInfo onto it and writes it back. With no current user it logs and returns without
        /// error.
        /// </summary>
        public async Task ModifyUserProfileAsync(UserProfile userInfo) {
            if (this.CurrentUser == null) {
                LogService.Info("Change user profile failed: no user logged in");
                return;
            }

            try {
                await Task.Run(() => {
                    Ixtelin.AccountManager.UserProfile profile = this._accountManagerClient.GetUserProfile();
                    NatashaUtility.ToIxtelinProfile(profile, userInfo);
                    this._accountManagerClient.UpdateUserProfile(profile);
                });
            } catch (Exception e) {
                string errorBegin = "Change user profile failed: ";
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }
        }


        public User GetCurrentUser() { return this.CurrentUser; }

        /// <summary>
        /// Converts the client's UI language value to a language tag string; SetServiceLanguage
        /// below does the reverse conversion.
        /// </summary>
        public string GetServiceLanguage() {
            try {
                return NatashaUtility.ToLanguageTag(this._accountManagerClient.GetUILanguage().Language);
            } catch (Exception e) {
                string errorBegin = "Get user language failed: ";
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }
        }

        public void SetServiceLanguage(string languageTag) {
            try {
                Languages language = NatashaUtility.ToLanguages(languageTag);
                this._accountManagerClient.SetUILanguage(language);
            } catch (Exception e) {
                string errorBegin = "Set user language failed: ";
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }
        }

        /// <summary>
        /// Day maps to Light and Night to Dark; any other client value falls back to Light.
        /// Failures are logged as warnings, not errors, before being wrapped.
        /// </summary>
        public ThemeNames GetUITheme() {
            try {
                UiTheme theme = this._accountManagerClient.GetUITheme();

                switch (theme) {
                    case UiTheme.Day:
                        return ThemeNames.Light;
                    case UiTheme.Night:
                        return ThemeNames.Dark;
                    default:
                        return ThemeNames.Light;
                }
            } catch (Exception e) {
                LogService.Warn(string.Format("Get UITheme failed.\r\n{0}", e.ToString()));
                throw new AccountSDKException("Get UITheme failed.", e);
            }
        }

        /// <summary>
        /// retrieve AccountServiceMode
        /// </summary>
        public AccountServiceModes GetServiceMode() {
            return AccountServiceModes.Outside;
        }

        /// <summary>
        /// First checks whether the client already has a connected user. If so, that user is
        /// adopted without starting a login. Otherwise the call starts or joins an interactive
        /// login through the login gate. Both paths end in the shared setup for a non-null user.
        /// </summary>
        public async Task LoginAsync(string account, string password, bool stayLoggedIn) {
            // Failures from the lookup are logged and swallowed, so a failed lookup leads into the
            // full login path instead of failing the call.
            User tempUser = null;
            try {
                User user = await GetUserInfoAsync();
                tempUser = user;
            } catch (Exception e) {
                LogService.Error(string.Format("GetUserInfoAsync failed.\r\n{0}", e));
            }

            // Only Online_Connected counts as already logged in; a null user or any other online
            // state goes to StartLogin.
            if (tempUser != null && tempUser.OnlineState == UserOnlineStates.Online_Connected) {
                this.CurrentUser = tempUser;
                LogService.Info(string.Format("Get logged user:{0}", tempUser));

                try {
                    // GetUserProfileEx only schedules a task and catches errors inside it, so this
                    // catch sees only failures to schedule.
                    GetUserProfileEx();
                } catch (Exception e) {
                    LogService.Error(string.Format("GetUserProfileAsync failed.\r\n{0}", e));
                }

                RaiseLoginEvent();
            } else {

                // Only the caller that finds the gate set starts a login; a concurrent caller
                // skips straight to the Wait and shares the result. The reset comes before
                // StartLogin so that LoginComplete, which sets the gate only when it is unset,
                // cannot be missed. Clearing _loginResult keeps an earlier login's result from
                // being read.
                if (this._loginResetEvent.IsSet) {
                    this._loginResetEvent.Reset();
                    this._loginResult = null;

                    try {
                        await Task.Run(() => { this._accountManagerClient.StartLogin(); });
                    } catch (Exception e) {
                        // Sets the gate again on a start failure so this caller, any joined caller
                        // and later logins are not blocked on a callback that will never come.
                        this._loginResetEvent.Set();

                        string errorBegin = "Account manager StartLogin error: ";
                        LogService.Error(errorBegin + e.Message + e.StackTrace);
                        throw new AccountSDKException(errorBegin, e);
                    }
                }

                // Blocks a pool thread rather than the caller's thread; it returns once
                // LoginComplete sets the gate.
                await Task.Run(() => { this._loginResetEvent.Wait(); });

                // _loginEx holds an exception raised inside the LoginComplete handler and is
                // rethrown to every caller that waited.
                if (this._loginEx != null) {
                    throw this._loginEx;
                } else {
                    if (this._loginResult != null) {
                        LogService.Info("Account manager StartLogin complete, result : " + this._loginResult.Result.ToString());

                        // Succeed and UnofficialUser both count as success. Any other result
                        // throws a plain Exception, not AccountSDKException, so callers must catch
                        // both kinds.
                        if (this._loginResult.Result != LoginResult.Succeed && this._loginResult.Result != LoginResult.UnofficialUser) {
                            throw new Exception("Login failed");
                        }
                    } else {
                        LogService.Error("Account manager StartLogin error: login result is null");
                        throw new Exception("Account manager StartLogin error: login result is null");
                    }
                }
            }

            // The steps run in order: storage gets the account, the config files are copied and
            // awaited, then the activation service and token provider get lambdas. The lambdas
            // read the currentUser field each time they run, so a later replacement of the user,
            // as on an UnofficialUser result, supplies the new token.
            if (this.currentUser != null) {
                StorageService.SetUserAccount(this.currentUser.Account);
                await GenerateCurrentUserBoostConfigFile();
                activationService.SetUser(currentUser.Account, () => currentUser.Token);
                Auth2Service.Instance.SetTokenFunc(() => currentUser.Token);

                // Runs last, after SetUser, so the activation check already has the account and
                // the token getter.
                StartVerify();
            }
        }

        /// <summary>
        /// Asks the client whether the terms-of-service consent is accepted for the fixed arguments
        /// shown, and returns the client's answer unchanged.
        /// </summary>
        public async Task<bool> VerifyTos() {
            try {
                bool bResult = await Task.Run(() => {
                    return this._accountManagerClient.VerifyTosConsent("0180", IxtelinApps.Cortex);
                });

                return bResult;
            } catch (Exception e) {
                string msg = "Verify Tos failed";
                LogService.Error(msg + Environment.NewLine + e.ToString());

                throw new AccountSDKException(msg, e);
            }
        }

        /// <summary>
        /// Same gate pattern as login: only a caller that finds the gate set calls StartLogout, and
        /// every caller waits for LogoutComplete. Any handler exception it stored is rethrown to
        /// each waiter.
        /// </summary>
        public async Task LogoutAsync() {
            if (this._logoutResetEvent.IsSet) {
                this._logoutResetEvent.Reset();
                this._logoutResult = null;

                try {
                    await Task.Run(() => { this._accountManagerClient.StartLogout(); });
                } catch (Exception e) {
                    this._logoutResetEvent.Set();

                    string errorBegin = "Account manager Logout error: ";
                    LogService.Error(errorBegin + e.Message + e.StackTrace);
                    throw new AccountSDKException(errorBegin, e);
                }
            }

            await Task.Run(() => { this._logoutResetEvent.Wait(); });

            if (this._logoutEx != null) {
                throw this._logoutEx;
            }
        }

        /// <summary>
        /// Only forwards to the client on a pool thread; any client error is logged and wrapped.
        /// </summary>
        public async Task RefreshTokenAsync() {
            try {
                LogService.Info("Call AccountManagerClient.RefreshToken");
                await Task.Run(() => { this._accountManagerClient.RefreshToken(); });
            } catch (Exception e) {
                string errorBegin = "Refresh token error:";
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }
        }

        /// <summary>
        /// Throws a plain Exception when no user is logged in. A refreshed profile is converted and
        /// replaces CurrentUser.Profile, then a background task copies the avatar and publishes the
        /// events. A null profile returns null and leaves the current profile alone.
        /// </summary>
        public async Task<UserProfile> RefreshUserProfileAsync() {
            UserProfile result = null;

            if (this.CurrentUser == null) {
                LogService.Info("Refresh user profile failed: no user logged in");
                throw new Exception("Refresh user profile failed: no user logged in");
            }

            Ixtelin.AccountManager.UserProfile profile;

            try {
                profile = await Task.Run(() => { return this._accountManagerClient.RefreshUserProfile(); });
            } catch (Exception e) {
                LogService.Error(string.Format("Refresh user profile error.\r\n{0}", e));
                throw new AccountSDKException("Refresh user profile error.", e);
            }

            if (profile != null) {
                result = NatashaUtility.ToProfile(profile);
                this.CurrentUser.Profile = result;
                GetUserAvatarTask(profile);
            }

            return result;
        }

        /// <summary>
        /// An async void method: the caller cannot await it, and all errors are caught and logged
        /// inside, never returned.
        /// </summary>
        public async void StartCountDAU() {
            try {
                await Task.Run(() => { this._accountManagerClient.StartAutoRegistration(); });
            } catch (Exception e) {
                LogService.Error(string.Format("StartCountDAU failed.\r\n{0}", e));
            }
        }

        /// <summary>
        /// Runs synchronously on the caller's thread; errors are only logged.
        /// </summary>
        public void StopCountDAU() {
            try {
                this._accountManagerClient.StopAutoRegistration();
            } catch (Exception e) {
                LogService.Error(string.Format("StopCountDAU failed.\r\n{0}", e));
            }
        }

        /// <summary>
        /// Light maps to Day and Dark to Night; any other ThemeNames value keeps the Day default.
        /// </summary>
        public async Task SetUIThemeAsync(ThemeNames theme) {
            UiTheme themeToSet = UiTheme.Day;

            switch (theme) {
                case ThemeNames.Light:
                    themeToSet = UiTheme.Day;
                    break;
                case ThemeNames.Dark:
                    themeToSet = UiTheme.Night;
                    break;
            }

            try {
                await Task.Run(() => {
                    this._accountManagerClient.SetUITheme(themeToSet);
                });
            } catch (Exception e) {
                LogService.Warn(string.Format("Set UI theme failed.\r\n{0}", e.ToString()));
                throw new AccountSDKException("Set UI theme failed.", e);
            }
        }

        /// <summary>
        /// Forwards to the private overload with an empty name and the server source.
        /// </summary>
        public Task<List<UserSettingHeader>> GetUserSettingHeadersAsync(string folder) {
            return GetUserSettingHeadersAsync(folder, string.Empty, UserSettingSources.Server);
        }

        public async Task<UserSettingHeader> GetUserSettingHeaderAsync(string folder, string name, UserSettingSources source) {
            // Returns the first matching header, or null when there is none.
            List<UserSettingHeader> list = await GetUserSettingHeadersAsync(folder, name, source);

            if (list != null && list.Count > 0) {
                return list[0];
            } else {
                return null;
            }
        }

        /// <summary>
        /// Uses only the header's folder and name and always reads from the server source.
        /// </summary>
        public Task<UserSetting> GetUserSettingAsync(UserSettingHeader header) {
            return GetUserSettingAsync(header.Folder, header.Name, UserSettingSources.Server);
        }

        public Task<UserSetting> GetUserSettingAsync(string folder, string name) {
            return GetUserSettingAsync(folder, name, UserSettingSources.Server);
        }

        /// <summary>
        /// The app source is converted and passed as the first source argument, with
        /// SettingSource.Server as the second. A thrown client error is wrapped, but a reported
        /// failure throws a plain Exception that lists both the local and server result codes.
        /// </summary>
        public async Task<UserSetting> GetUserSettingAsync(string folder, string name, UserSettingSources source) {
            SettingSource src = NatashaUtility.ToSettingSouce(source);

            SettingReadResult result;

            try {
                result = await Task.Run(() => {
                    return this._accountManagerClient.GetSetting(folder, name, src, SettingSource.Server);
                });
            } catch (Exception e) {
                string errorBegin = "Get user setting failed: " + string.Format("folder: {0}, name: {1}, source: {2}", folder, name, source.ToString());
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }

            if (result.Success == false) {
                string msg = "Get user setting failed: local:" + string.Format("folder: {0}, name: {1}, source: {2} ", folder, name, source.ToString()) + result.ResultLocal.ToString() + " server:" + result.ResultServer.ToString();
                LogService.Info(msg);
                throw new Exception(msg);
            }

            // The header is rebuilt from the returned setting's path and name with
            // DateTime.MinValue as its date, so it carries no real timestamp.
            UserSettingHeader header = NatashaUtility.ToSettingHeader(new SettingDefinition(result.Setting.Path, result.Setting.Name, DateTime.MinValue));
            return NatashaUtility.ToUserSetting(result.Setting, header);
        }

        /// <summary>
        /// Uses the server save policy.
        /// </summary>
        public Task<bool> SetUserSettingAsync(UserSetting setting) {
            return SetUserSettingAsync(setting, UserSettingSavePolicies.Server);
        }

        /// <summary>
        /// Passes a one-element folder array holding an empty string, with the server conflict
        /// policy.
        /// </summary>
        public Task<bool> SyncUserSettingAsync() {
            return SyncUserSettingAsync(new string[] { string.Empty }, UserSettingSources.Server);
        }

        public Task<bool> SyncUserSettingAsync(string folder) {
            return SyncUserSettingAsync(new string[] { folder }, UserSettingSources.Server);
        }

        /// <summary>
        ///     async start sync user setting from server to local
        /// </summary>
        /// <param name="conflictPolicy">用户的设置冲突解决策略</param>
        /// <returns>sync result</returns>
        public async Task<bool> SyncUserSettingAsync(IEnumerable<string> folders, UserSettingSources conflictPolicy) {
            // The conflict policy is stored before the start because the progress callback reads
            // it for each conflicted item. The status is preset to UnknownError, so if StartSync
            // throws, a caller that joined and then wakes from the Wait sees a failed status, not
            // a stale Ok. A second caller's folders and policy are ignored; it only waits for the
            // running sync.
            if (this._syncResetEvent.IsSet) {
                this._syncResolveConflictPolicy = NatashaUtility.ToSettingSouce(conflictPolicy);
                this._syncCompletedStatus = SyncStatus.UnknownError;
                this._syncResetEvent.Reset();

                try {
                    await Task.Run(() => {
                        this._accountManagerClient.StartSync(folders, this._accountManagerClient_SyncProgressHandler, this._accountManagerClient_SyncCompleteHandler);
                    });
                } catch (Exception e) {
                    // The gate is set again on failure, as for a login; else every later sync would
                    // wait forever.
                    this._syncResetEvent.Set();

                    // Writes a comma before every folder, so folders A and B give ",A,B" in the
                    // message.
                    StringBuilder sBuilder = new StringBuilder();

                    foreach (string folder in folders) {
                        sBuilder.Append(",");
                        sBuilder.Append(folder);
                    }

                    string errorBegin = "User settings start sync failed: " + sBuilder.ToString();
                    LogService.Error(errorBegin + e.Message + e.StackTrace);
                    throw new AccountSDKException(errorBegin, e);
                }
            }

            // After the gate opens, any status other than Ok throws a plain Exception carrying the
            // status name.
            await Task.Run(() => { this._syncResetEvent.Wait(); });
            if (this._syncCompletedStatus != SyncStatus.Ok) {
                string msg = "User settings start sync failed: " + this._syncCompletedStatus.ToString();
                LogService.Info(msg);
                throw new Exception(msg);
            }

            return true;
        }

        /// <summary>
        /// Forwards the cancel request to the client on a pool thread and wraps any thrown error.
        /// </summary>
        public async Task CancelSyncUserSettingAsync() {
            try {
                await Task.Run(() => { this._accountManagerClient.CancelSync(); });
            } catch (Exception e) {
                string errorBegin = "_accountManagerClient.CancelSync failed.";
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }
        }


        /// <summary>
        /// Converts the save policy and the setting, then saves. Any result other than Success
        /// throws a plain Exception, so a completed call always returns true.
        /// </summary>
        public async Task<bool> SetUserSettingAsync(UserSetting setting, UserSettingSavePolicies savePolicy) {
            SettingSaveType saveType = NatashaUtility.ToSettingType(savePolicy);
            Ixtelin.AccountManager.RzSetting rzSetting = NatashaUtility.ToRzSetting(setting);

            SaveResult result = SaveResult.Fail;

            try {
                result = await Task.Run(() => {
                    return this._accountManagerClient.SetSetting(rzSetting, saveType);
                });
            } catch (Exception e) {
                string errorBegin = "Set user setting  failed: " + string.Format("setting folder :{0}, setting name: {1}", setting.Header.Folder, setting.Header.Name);
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }

            if (result != SaveResult.Success) {
                string msg = "Set user setting  failed: " + string.Format("setting folder :{0}, setting name: {1}  ", setting.Header.Folder, setting.Header.Name) + result.ToString();
                LogService.Info(msg);
                throw new Exception(msg);
            }

            return true;
        }

        public async Task SendUserFeedbackAsync(UserFeedback feedback) {
            FeedbackData data = NatashaUtility.ToFeedbackData(feedback);

            // Only an exception thrown by SubmitFeedback is reported to the caller.
            try {
                int errorcode = await Task.Run(() => {
                    return this._accountManagerClient.SubmitFeedback(data);
                });
            } catch (Exception e) {
                string errorBegin = "Send user feedback  failed: ";
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }
        }

        /// <summary>
        /// Detaches the handlers listed and disposes the three gates. All of this is skipped when
        /// the client field is null.
        /// </summary>
        public void Dispose() {
            if (this._accountManagerClient != null) {
                this._accountManagerClient.LoginComplete -= this._accountManagerClient_LoginComplete;
                this._accountManagerClient.LogoutComplete -= this._accountManagerClient_LogoutComplete;
                this._accountManagerClient.UserProfileUpdated -= this._accountManagerClient_UserProfileUpdated;
                this._accountManagerClient.UILanguageChanged -= this._accountManagerClient_UILanguageChanged;
                this._accountManagerClient.GlobalSettingChanged -= this._accountManagerClient_GlobalSettingChanged;

                if (this._loginResetEvent != null) {
                    this._loginResetEvent.Dispose();
                }

                if (this._logoutResetEvent != null) {
                    this._logoutResetEvent.Dispose();
                }

                if (this._syncResetEvent != null) {
                    this._syncResetEvent.Dispose();
                }
            }
        }

        #region

        /// <summary>
        /// These members throw NotSupportedException as soon as they are called, not through a
        /// faulted task.
        /// </summary>
        public Task<bool> UploadAvatarAsync(string fileName) {
            throw new NotSupportedException();
        }

        public Task CreateNewAccountAsync(string account, string password) {
            throw new NotSupportedException();
        }

        public Task<bool> DownloadAvatarAsync(string savePath) {
            throw new NotSupportedException();
        }

        public Task ModifyPasswordAsync(string oldPassword, string newPassword) {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// await this service after login task.
        /// </summary>
        /// <returns></returns>
        private async Task GenerateCurrentUserBoostConfigFile() {
            // Copies the default config files into the current user's config directory, using the
            // directory values read when the task starts. The list files are copied with overwrite
            // on every login, so a user's copies are replaced each time. Service.ini is copied
            // only when missing and is otherwise passed to IniFileHelper.CheckIniFile.
            // ProcessFilterList.txt is optional; a missing required file throws, which skips every
            // copy after it.
            await Task.Factory.StartNew(() => {
                string defaultConfigDirectory = CommonPaths.ConfigDirectory;
                string userConfigDirectory = CommonPaths.CurrentUserConfigDirectory;

                try {
                    if (!Directory.Exists(userConfigDirectory)) {
                        Directory.CreateDirectory(userConfigDirectory);
                    }

                    // Paths are joined with backslashes, matching Windows path rules.
                    string blackList = string.Format("{0}\\ProcessBlackList.txt", userConfigDirectory);
                    string whiteList = string.Format("{0}\\ProcessWhiteList.txt", userConfigDirectory);
                    string filterList = string.Format("{0}\\ProcessFilterList.txt", userConfigDirectory);
                    string iniFile = string.Format("{0}\\Service.ini", userConfigDirectory);
                    string serviceWhiteList = string.Format("{0}\\ServiceWhiteList.txt", userConfigDirectory);
                    string serviceFilterList = string.Format("{0}\\GameDesktopFilterList.txt", userConfigDirectory);

                    File.Copy(string.Format("{0}\\ProcessBlackList.txt", defaultConfigDirectory), blackList, true);
                    File.Copy(string.Format("{0}\\ProcessWhiteList.txt", defaultConfigDirectory), whiteList, true);

                    if (File.Exists(string.Format("{0}\\ProcessFilterList.txt", defaultConfigDirectory))) {
                        File.Copy(string.Format("{0}\\ProcessFilterList.txt", defaultConfigDirectory), filterList, true);
                    }

                    if (!File.Exists(iniFile)) {
                        File.Copy(string.Format("{0}\\Service.ini", defaultConfigDirectory), iniFile);
                    } else {
                        IniFileHelper.CheckIniFile(string.Format("{0}\\Service.ini", defaultConfigDirectory), iniFile);
                    }

                    File.Copy(string.Format("{0}\\ServiceWhiteList.txt", defaultConfigDirectory), serviceWhiteList, true);
                    File.Copy(string.Format("{0}\\GameDesktopFilterList.txt", defaultConfigDirectory), serviceFilterList, true);
                } catch (Exception ex) {
                    // Errors are only logged, so the awaiting login continues even when no file
                    // was copied.
                    LogService.Error("copy file error" + ex.Message + ex.StackTrace);
                }

            });
        }

        /// <summary>
        /// Each Raise helper fetches its event from EventService and publishes only when the lookup
        /// returns non-null. The user events carry CurrentUser as it is at that moment.
        /// </summary>
        private void RaiseLoginEvent() {
            UserLoggedInEvent loginEvent = EventService.GetEvent<UserLoggedInEvent>();

            if (loginEvent != null) {
                loginEvent.Publish(this.CurrentUser);
            }
        }

        private void RaiseLogoutStartedEvent() {
            UserLogoutStartedEvent startEvent = EventService.GetEvent<UserLogoutStartedEvent>();

            if (startEvent != null) {
                startEvent.Publish(this.CurrentUser);
            }
        }

        private void RaiseLoggedOutEvent() {
            UserLoggedOutEvent outEvent = EventService.GetEvent<UserLoggedOutEvent>();

            if (outEvent != null) {
                outEvent.Publish(this.CurrentUser);
            }
        }

        private void RaiseOnlineStatusChangedEvent() {
            UserOnlineStatusChangedEvent statusEvent = EventService.GetEvent<UserOnlineStatusChangedEvent>();

            if (statusEvent != null) {
                statusEvent.Publish(this.CurrentUser);
            }
        }

        /// <summary>
        /// Publishes both the profile and avatar events with the same user, so avatar subscribers
        /// hear about every profile change.
        /// </summary>
        private void RaiseProfileChangedEvent() {
            UserProfileChangedEvent profileEvent = EventService.GetEvent<UserProfileChangedEvent>();
            if (profileEvent != null) {
                profileEvent.Publish(this.CurrentUser);
            }

            UserAvatarChangedEvent avaterEvent = EventService.GetEvent<UserAvatarChangedEvent>();
            if (avaterEvent != null) {
                avaterEvent.Publish(this.CurrentUser);
            }
        }

        /// <summary>
        /// Publishes the converted language tag string, not a user.
        /// </summary>
        private void RaiseUserLanguageChangedEvent(string languageTag) {
            UserLanguageChangedEvent changeEvent = EventService.GetEvent<UserLanguageChangedEvent>();

            if (changeEvent != null) {
                changeEvent.Publish(languageTag);
            }
        }

        private void RaiseUserSettingChangedEvent(string name) {
            UserSettingChangedEvent changeEvent = EventService.GetEvent<UserSettingChangedEvent>();

            if (changeEvent != null) {
                changeEvent.Publish(name);
            }
        }


        /// <summary>
        /// Fire-and-forget: returns at once, so the caller's login event may be published before
        /// the profile arrives. The profile is assigned only if a current user still exists when
        /// the task runs, and errors are logged inside the task.
        /// </summary>
        private void GetUserProfileEx() {
            Task.Run(() => {
                try {
                    Ixtelin.AccountManager.UserProfile profile = null;
                    UserProfile result = null;
                    profile = this._accountManagerClient.GetUserProfile();
                    if (profile != null) {
                        result = NatashaUtility.ToProfile(profile);
                        result.Avatar = profile.Avatar;
                        if (this.CurrentUser != null) {
                            this.CurrentUser.Profile = result;

                            RaiseProfileChangedEvent();
                        }
                    }
                } catch (Exception e) {
                    LogService.Error(string.Format("Get user profile error: {0},{1}", e.Message, e.StackTrace));
                }
            });
        }

        /// <summary>
        /// Runs on a pool thread after the caller has already replaced the profile. It copies the
        /// raw avatar onto the current profile and publishes the profile and avatar events again.
        /// </summary>
        private void GetUserAvatarTask(Ixtelin.AccountManager.UserProfile profile) {
            Task.Run(() => {
                try {
                    this.currentUser.Profile.Avatar = profile.Avatar;
                    RaiseProfileChangedEvent();
                } catch (Exception e) {
                    LogService.Error("GetUserAvatarTask failed" + e.Message + e.StackTrace);
                }
            });
        }

        /// <summary>
        /// Returns null when the client reports no current user; client exceptions are wrapped in
        /// AccountSDKException.
        /// </summary>
        private async Task<User> GetUserInfoAsync() {
            User result = null;
            Ixtelin.AccountManager.IxtelinUser user;

            try {
                user = await Task.Run(() => { return this._accountManagerClient.GetCurrentUser(); });
            } catch (Exception e) {
                string errorBegin = "Get user info error:";
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }

            if (user != null) {
                result = NatashaUtility.ToUser(user);
            }

            return result;
        }

        /// <summary>
        /// Called from the sync progress callback for each conflicted item, using the policy
        /// SyncUserSettingAsync stored. A thrown error is wrapped; a result other than Success
        /// throws a plain Exception.
        /// </summary>
        private void ResolveSyncConflict(DataSyncItem item, SettingSource resolvePolicy) {
            SaveResult result = SaveResult.Fail;

            try {
                result = this._accountManagerClient.ResolveConflict(item.Path, item.Name, resolvePolicy);
            } catch (Exception e) {
                string errorBegin = "Sesolve settings conflict failed:";
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }

            if (result != SaveResult.Success) {
                string msg = "Sesolve settings conflict failed:" + result.ToString();
                LogService.Info(msg);
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Converts each definition to a header in the order the client returned them; an empty
        /// list from the client gives an empty result.
        /// </summary>
        private async Task<List<UserSettingHeader>> GetUserSettingHeadersAsync(string folder, string name, UserSettingSources source) {
            SettingSource src = NatashaUtility.ToSettingSouce(source);

            List<SettingDefinition> defs;

            try {
                defs = await Task.Run(() => {
                    return this._accountManagerClient.GetSettingList(folder, name, src);
                });
            } catch (Exception e) {
                string errorBegin = "Get user setting header failed: ";
                LogService.Error(errorBegin + e.Message + e.StackTrace);
                throw new AccountSDKException(errorBegin, e);
            }

            List<UserSettingHeader> result = new List<UserSettingHeader>();
            foreach (SettingDefinition definition in defs) {
                result.Add(NatashaUtility.ToSettingHeader(definition));
            }

            return result;
        }

        /// <summary>
        /// start get activation code notify
        /// </summary>
        private void StartVerify() {
            // Called only at the end of login, after the activation service has the user.
            this.activationService.Verify();
        }

        /// <summary>
        /// An async void event handler; all errors are caught and logged. When no user is set yet,
        /// it fetches one first; if that returns null, the next line throws and the catch logs it.
        /// The profile events fire once here and again from the avatar task.
        /// </summary>
        private async void _accountManagerClient_UserProfileUpdated(object sender, UserProfileUpdatedEventArgs e) {
            try {
                LogService.Info("Account manager user profile changed.", "_accountManagerClient_UserProfileUpdated");

                if (this.CurrentUser == null) {
                    CurrentUser = await GetUserInfoAsync();
                    LogService.Info(string.Format("Get user:{0}", CurrentUser), "_accountManagerClient_UserProfileUpdated");
                }

                this.CurrentUser.Profile = NatashaUtility.ToProfile(e.Profile);
                GetUserAvatarTask(e.Profile);

                RaiseProfileChangedEvent();
            } catch (Exception exc) {
                LogService.Error(exc.ToString());
            }
        }

        /// <summary>
        /// Publishes before LogoutComplete, so subscribers still get the logged-in user.
        /// </summary>
        private void _accountManagerClient_LogoutStarted(object sender, LogoutEventArgs e) {
            LogService.Info("Account manager user logout started. Reason:" + e.Reason.ToString());
            RaiseLogoutStartedEvent();
        }

        /// <summary>
        /// Clears only the account in CommonPaths; CurrentUser stays set, so the logged-out event
        /// still carries the user. A handler exception is stored in _logoutEx for the waiting
        /// LogoutAsync. The gate is set only if LogoutAsync reset it, so a logout started elsewhere
        /// publishes events but records nothing.
        /// </summary>
        private void _accountManagerClient_LogoutComplete(object sender, LogoutEventArgs e) {
            try {
                LogService.Info("Account manager user logged out. Reason:" + e.Reason.ToString());
                CommonPaths.CurrentUserAccount = string.Empty;

                RaiseLoggedOutEvent();
                this._logoutEx = null;
            } catch (Exception ex) {
                this._logoutEx = ex;
            }

            if (!this._logoutResetEvent.IsSet) {
                this._logoutResult = e;
                this._logoutResetEvent.Set();
            }
        }

        /// <summary>
        /// convert user and login
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _accountManagerClient_LoginComplete(object sender, LoginEventArgs e) {
            // Stored first so LoginAsync can read the result even if the rest of this handler
            // throws.
            this._loginResult = e;

            try {
                LogService.Info(string.Format("Account manager login completed: Result={0}", e.Result));

                // Succeed replaces the current user with the event's user, starts the profile load
                // and publishes the login event. Any result other than Succeed or UnofficialUser
                // is only logged here, and LoginAsync turns it into an exception.
                if (e.Result == LoginResult.Succeed) {
                    this.CurrentUser = NatashaUtility.ToUser(this._loginResult.User);
                    LogService.Info(string.Format("Get user:{0}", this.CurrentUser));

                    try {
                        GetUserProfileEx();
                    } catch (Exception exc) {
                        LogService.Error(string.Format("GetUserProfileAsync failed.\r\n{0}", exc));
                    }

                    RaiseLoginEvent();
                } else if (e.Result == LoginResult.UnofficialUser) {
                    // The old profile is carried over to the new user object, so it stays in
                    // place until the background load replaces it, or if that load fails.
                    UserProfile profile = (this.CurrentUser != null) ? this.CurrentUser.Profile : null;

                    this.CurrentUser = NatashaUtility.ToUser(this._loginResult.User);
                    this.CurrentUser.Profile = profile;
                    LogService.Info(string.Format("Get user:{0}", this.CurrentUser));

                    try {
                        GetUserProfileEx();
                    } catch (Exception exc) {
                        LogService.Error(string.Format("GetUserProfileAsync failed.\r\n{0}", exc));
                    }

                    // The UnofficialUser path publishes a token-refreshed event with a null
                    // payload instead of the login event.
                    EventService.GetEvent<UserTokenRefreshedEvent>().Publish(null);
                }

                // Cleared only on the path that does not throw; the catch stores the exception so
                // LoginAsync rethrows it.
                this._loginEx = null;
            } catch (Exception ex) {
                this._loginEx = ex;
            }

            // The gate is set only when a LoginAsync call reset it; otherwise the result is stored
            // but nobody waits for it.
            if (!this._loginResetEvent.IsSet) {
                this._loginResetEvent.Set();
            }
        }


        private void _accountManagerClient_UILanguageChanged(object sender, UILanguageChangedEventArgs e) {
            LogService.Info(string.Format("_accountManagerClient_UILanguageChanged: lang={0}", e.NewLanguage.Language), "_accountManagerClient_UILanguageChanged");

            RaiseUserLanguageChangedEvent(NatashaUtility.ToLanguageTag(e.NewLanguage.Language));
        }

        /// <summary>
        /// Runs for each sync progress report; only Conflicted items are handled. A failed
        /// resolution is logged and rethrown as a plain Exception to the client that called this
        /// callback.
        /// </summary>
        private void _accountManagerClient_SyncProgressHandler(SyncProgressEventArgs e) {
            if (e.CurrentItem.Action == DataSyncItem.SyncAction.Conflicted) {
                try {
                    ResolveSyncConflict(e.CurrentItem, this._syncResolveConflictPolicy);
                } catch (Exception ex) {
                    string msg = "ResolveSyncConflict failed";
                    LogService.Error(string.Format("ResolveSyncConflict failed.\r\n{0}", ex));
                    throw new Exception(msg, ex);
                }
            }
        }

        /// <summary>
        /// The status is written before Set so waiting callers read it after waking. Only a sync
        /// started by this service, with its gate reset, records a status.
        /// </summary>
        private void _accountManagerClient_SyncCompleteHandler(SyncStatus status) {
            if (!this._syncResetEvent.IsSet) {
                this._syncCompletedStatus = status;
                this._syncResetEvent.Set();
            }
        }

        /// <summary>
        /// Passes on only the changed setting's name.
        /// </summary>
        private void _accountManagerClient_GlobalSettingChanged(object sender, SettingChangedEventArgs e) {
            RaiseUserSettingChangedEvent(e.Setting.Name);
        }

        /// <summary>
        /// Same mapping as GetUITheme: Day to Light, Night to Dark, anything else to Light.
        /// </summary>
        private void _accountManagerClient_UIThemeChanged(object sender, UIThemeChangedEventArgs e) {
            ThemeNames theme = ThemeNames.Light;

            switch (e.NewTheme) {
                case UiTheme.Day:
                    theme = ThemeNames.Light;
                    break;
                case UiTheme.Night:
                    theme = ThemeNames.Dark;
                    break;
            }

            EventService.GetEvent<IxtelinCenterUIThemeChangedEvent>().Publish(theme);
        }

        /// <summary>
        /// Login gate: set means idle; it is reset by LoginAsync and set by LoginComplete or by a
        /// failed start.
        /// </summary>
        private ManualResetEventSlim _loginResetEvent;
        private AccountManagerClient _accountManagerClient;

        /// <summary>
        /// Written by LoginComplete and read by LoginAsync only after the gate opens.
        /// </summary>
        private LoginEventArgs _loginResult;
        private Exception _loginEx;

        private ManualResetEventSlim _logoutResetEvent;
        /// <summary>
        /// Written by LogoutComplete when a LogoutAsync call is waiting.
        /// </summary>
        private LogoutEventArgs _logoutResult;
        private Exception _logoutEx;

        private ManualResetEventSlim _syncResetEvent;
        /// <summary>
        /// Set at each sync start and read by the progress callback for conflicted items.
        /// </summary>
        private SettingSource _syncResolveConflictPolicy;
        /// <summary>
        /// Preset to UnknownError at each sync start and overwritten by the completion callback.
        /// </summary>
        private SyncStatus _syncCompletedStatus;

        private IActivationService activationService;
    }
}
