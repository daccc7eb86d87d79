/*
 * Signs users into third-party platforms, reads their stored credentials and signs them out,
 * routing each call by platform: a few platforms keep an XML file in local storage that a login
 * dialog fills, and most others go through a connected-account SDK client. SDK calls start on the
 * thread pool and finish through the client's ConnectComplete and DisconnectComplete events. Each
 * kind of SDK request (login, token refresh, logout) has a ManualResetEventSlim that the starting
 * caller resets and the event handler sets, so concurrent callers wait on one request in flight.
 * The login and refresh handles, results and pending accounts are shared state guarded by
 * connectObj. Reading an SDK account refreshes an expired token first, and a login first tries
 * that read.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Newtonsoft.Json;
using Ixtelin.AccountManager;
using Ixtelin.AccountManager.ConnectedAccounts;
using Ixtelin.Common.Storage;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Toolkit.Interactivity;

#endregion

namespace MelraZo.Services.Account
{
    /// <summary>
    /// CreationPolicy.Shared makes the container hand out one instance, so every importer shares
    /// the in-flight login, refresh and logout state below.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IThirdpartAccountService))]
    public class ThirdpartAccountService : IThirdpartAccountService
    {
        #region Members

        /// <summary>
        /// Its completion events are subscribed in the constructor and removed in Dispose.
        /// </summary>
        private readonly ConnectedAccountClient connectedAccountClient;

        /// <summary>
        /// Scopes passed to StartConnect, keyed by platform; Login uses the indexer, so a platform
        /// missing here throws KeyNotFoundException there.
        /// </summary>
        private Dictionary<ThirdpartPlatforms, List<string>> Permissions;


        /// <summary>
        /// Set means no login is in flight; the caller that starts a connect resets it, and
        /// ConnectComplete or a failed start sets it again, so other callers wait instead of
        /// starting a second connect.
        /// </summary>
        private ManualResetEventSlim _loginResetEvent;
        /// <summary>
        /// The account whose login is in flight. Read and written under connectObj, together with
        /// the login and refresh handles.
        /// </summary>
        private Ixtelin.AccountManager.ConnectedAccount _loginAccount;
        /// <summary>
        /// Written by ConnectComplete before the login handle is set, and cleared to null when a
        /// new login starts.
        /// </summary>
        private ConnectCompletedEventArgs _loginResult;

        /// <summary>
        /// Plays the login handle's role for token refreshes.
        /// </summary>
        private ManualResetEventSlim _refreshTokenResetEvent;
        /// <summary>
        /// Result and account of the pending refresh, guarded by connectObj like their login
        /// counterparts.
        /// </summary>
        private ConnectCompletedEventArgs _refreshTokenResult;
        private Ixtelin.AccountManager.ConnectedAccount _refreshTokenAccount;

        /// <summary>
        /// Makes the check-and-reset of a handle and the matching of results against pending
        /// accounts atomic, so only one caller becomes the starter and the handler never sees a
        /// half-updated request.
        /// </summary>
        private readonly object connectObj = new object();


        /// <summary>
        /// Set means no SDK disconnect is pending; Logout resets it before calling Disconnect and
        /// DisconnectComplete sets it.
        /// </summary>
        private ManualResetEventSlim _logoutResetEvent;

        #endregion

        #region Constructor

        /// <summary>
        /// Failure to reach the SDK client surfaces as AccountSDKException. The handles start set,
        /// meaning idle, so the first caller of each kind starts its own request.
        /// </summary>
        public ThirdpartAccountService()
        {
            InitPermessions();
            try
            {
                connectedAccountClient = NatashaClients.Instance.AccountManagerClient.ConnectedAccounts;
                connectedAccountClient.ConnectComplete += ConnectedAccountClient_ConnectComplete;
                connectedAccountClient.DisconnectComplete += ConnectedAccountClient_DisconnectComplete;
            }
            catch (Exception ex)
            {
                throw new AccountSDKException(ex);
            }
            _loginResetEvent = new ManualResetEventSlim(true);
            _refreshTokenResetEvent = new ManualResetEventSlim(true);
            _logoutResetEvent = new ManualResetEventSlim(true);
        }

        #endregion

        #region Public Members

        /// <summary>
        /// The local-file platforms read stored XML and every platform in the default branch asks
        /// the SDK.
        /// </summary>
        public Task<ThirdpartAccount> GetAccountAsync(ThirdpartPlatforms platform)
        {
            switch (platform)
            {
                case ThirdpartPlatforms.Azubu:
                case ThirdpartPlatforms.Panda:
                case ThirdpartPlatforms.Douyu:
                    return GetLocalAccount(platform);
                case ThirdpartPlatforms.YouNow:
                    return null;
                default:
                    return GetAccount(platform);
            }
        }

        /// <summary>
        /// Same routing as GetAccountAsync; local platforms open a login dialog, SDK platforms
        /// start a connect unless an account is already linked.
        /// </summary>
        public async Task<ThirdpartAccount> LoginAsync(ThirdpartPlatforms platform)
        {
            switch (platform)
            {
                case ThirdpartPlatforms.Azubu:
                case ThirdpartPlatforms.Panda:
                case ThirdpartPlatforms.Douyu:
                    return await LocalLogin(platform);
                case ThirdpartPlatforms.YouNow:
                    return null;
                default:
                    return await Login(platform);
            }
        }

        /// <summary>
        /// Local platforms delete the stored file; SDK platforms disconnect and wait for the
        /// completion event.
        /// </summary>
        public async Task LogoutAsync(ThirdpartPlatforms platform)
        {
            switch (platform)
            {
                case ThirdpartPlatforms.Azubu:
                case ThirdpartPlatforms.Panda:
                case ThirdpartPlatforms.Douyu:
                    await LocalLogout(platform);
                    break;
                case ThirdpartPlatforms.YouNow:
                    break;
                default:
                    await Logout(platform);
                    break;
            }
        }

        /// <summary>
        /// Unsubscribing stops the SDK client from calling back into this instance.
        /// </summary>
        public void Dispose()
        {
            connectedAccountClient.ConnectComplete -= ConnectedAccountClient_ConnectComplete;
            connectedAccountClient.DisconnectComplete -= ConnectedAccountClient_DisconnectComplete;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Fills the scope table read by Login. Platforms with empty lists connect with no
        /// requested scopes, and Add throws on a duplicate key, so each platform appears once.
        /// </summary>
        private void InitPermessions()
        {
            Permissions = new Dictionary<ThirdpartPlatforms, List<string>>();
            Permissions.Add(ThirdpartPlatforms.Facebook, new List<string> { "publish_actions" });
            Permissions.Add(ThirdpartPlatforms.YouTube,
                new List<string>
                {
                    "openid",
                    " profile",
                    " email",
                    "https://www.googleapis.com/auth/youtube",
                    "https://www.googleapis.com/auth/youtube.readonly",
                    "https://www.googleapis.com/auth/youtube.upload",
                    "https://www.googleapis.com/auth/youtubepartner",
                    "http://gdata.youtube.com",
                    "https://www.googleapis.com/auth/youtube.force-ssl"
                });
            Permissions.Add(ThirdpartPlatforms.Twitch,
                new List<string>
                {
                    "user_read",
                    "channel_read",
                    "channel_editor",
                    "channel_commercial",
                    " channel_subscriptions",
                    "chat_login"
                });
            Permissions.Add(ThirdpartPlatforms.YouNow, new List<string>());
            Permissions.Add(ThirdpartPlatforms.MyCamSolo, new List<string>());
            Permissions.Add(ThirdpartPlatforms.MyCamDuo, new List<string>());
            Permissions.Add(ThirdpartPlatforms.Twitter, new List<string>());
            Permissions.Add(ThirdpartPlatforms.Steam, new List<string>());
            Permissions.Add(ThirdpartPlatforms.Battlenet, new List<string>());
            Permissions.Add(ThirdpartPlatforms.Hitbox, new List<string>());
            Permissions.Add(ThirdpartPlatforms.Imgur, new List<string>());
        }

        /// <summary>
        /// Asks the SDK whether the account is connected, then fetches its credentials; expired
        /// ones go through RefreshToken and fresh ones are converted directly. Returns null when
        /// not connected or when credentials are null. SDK failures are wrapped in
        /// AccountSDKException, then logged and rewrapped in a plain Exception by the outer catch,
        /// so callers see Exception with the SDK error inside.
        /// </summary>
        private async Task<ThirdpartAccount> GetAccount(ThirdpartPlatforms platform)
        {
            Ixtelin.AccountManager.ConnectedAccount accountType = NatashaUtility.ToPlatform(platform);
            try
            {
                bool isConnected;
                try
                {
                    // IsConnected blocks, so it runs on the thread pool to keep the caller's
                    // thread free.
                    isConnected = await Task.Run(() => connectedAccountClient.IsConnected(accountType));
                }
                catch (Exception ex)
                {
                    throw new AccountSDKException(ex);
                }
                if (isConnected)
                {
                    ConnectedAccountCredentials account;
                    try
                    {
                        account = await Task.Run(() => connectedAccountClient.GetCredentials(accountType));
                    }
                    catch (Exception ex)
                    {
                        throw new AccountSDKException(ex);
                    }
                    if (account != null)
                    {
                        // The refreshed credentials are returned instead of the expired ones; a
                        // refresh failure propagates through the outer catch.
                        if (account.Expired)
                        {
                            return
                                await
                                    Task.Run(() => RefreshToken(accountType, account.RefreshToken));
                        }
                        else
                        {
                            return NatashaUtility.ToThirdpartAccount(account);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var errorMsg = "Get account Failed: ";
                LogService.Info(errorMsg + ex.Message + ex.StackTrace);
                throw new Exception(errorMsg, ex);
            }
            return null;
        }

        /// <summary>
        /// Local credentials sit in the third-party folder as XML, in a file named after the platform
        /// enum, for example "Douyu". Read or parse errors are logged and give null, the same as no
        /// account.
        /// </summary>
        private async Task<ThirdpartAccount> GetLocalAccount(ThirdpartPlatforms platform)
        {
            return await Task.Run(() =>
            {
                try
                {
                    string locationAccount = StorageService.GetFile(StorageFolders.Thirdpart, platform.ToString());

                    if (locationAccount != null)
                    {
                        // Deserialize wraps parse errors in an Exception, which the catch below
                        // turns into null.
                        var account = UtilityHelper.Deserialize<ThirdpartAccount>(locationAccount);
                        if (account != null)
                        {
                            return account;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error("GetLocalAccount failed:" + platform + ex.Message + ex.StackTrace);
                }


                return null;
            });
        }

        /// <summary>
        /// Returns the linked account when GetAccount finds one. Otherwise the first caller to find
        /// the handle set claims it under connectObj, records its account and starts the connect;
        /// every caller, starter included, then waits for ConnectComplete and reads the result
        /// under the lock. Example: two callers for the same platform at once: one starts, both
        /// wait and both get the same credentials.
        /// </summary>
        private async Task<ThirdpartAccount> Login(ThirdpartPlatforms platform)
        {
            var account = await GetAccount(platform);
            if (account != null)
            {
                return account;
            }

            Ixtelin.AccountManager.ConnectedAccount accountType = NatashaUtility.ToPlatform(platform);
            bool start;
            lock (connectObj)
            {
                // Reading and resetting inside the lock lets only one caller become the starter.
                start = _loginResetEvent.IsSet;
                if (start)
                {
                    _loginResetEvent.Reset();
                    // Cleared so waiters cannot pick up the previous login's result.
                    _loginResult = null;
                    _loginAccount = accountType;
                }
            }
            if (start)
            {
                try
                {
                    // StartConnect only begins the flow; the outcome arrives later through
                    // ConnectComplete.
                    await Task.Run(() => connectedAccountClient.StartConnect(accountType, Permissions[platform], true));
                }
                catch (Exception ex)
                {
                    // Released so waiters and later callers are not blocked by a connect that
                    // never started.
                    _loginResetEvent.Set();
                    var errorMsg = string.Format("paltform:{0}  ", platform) + "Thirdpart account StartLogin error: ";
                    LogService.Error(errorMsg + ex.Message + ex.StackTrace);
                    throw new AccountSDKException(errorMsg, ex);
                }
            }

            // Wait blocks, so it runs on a pool thread; callers that did not start come here
            // directly and wait on the starter's connect.
            await Task.Run(() =>
            {
                _loginResetEvent.Wait();
            });
            ConnectCompletedEventArgs loginResult;
            Ixtelin.AccountManager.ConnectedAccount pendingAccount;
            lock (connectObj)
            {
                loginResult = _loginResult;
                pendingAccount = _loginAccount;
            }
            // The connect waited on, or the one started since, is another platform's, so this
            // platform's own starts now, or its linked account is read.
            if (pendingAccount != accountType)
            {
                return await Login(platform);
            }
            // A null result means the starter's StartConnect threw and released the handle without
            // a result; only waiters reach that branch, since the starter rethrows.
            if (loginResult != null)
            {
                LogService.Info(string.Format("paltform:{0}  ", platform) + "Thirdpart account StartLogin complete, result : " + loginResult.Result);
                // Any result other than Success becomes a plain Exception rather than an account.
                if (loginResult.Result != LoginResult.Success)
                    throw new Exception("Login failed");
                return NatashaUtility.ToThirdpartAccount(loginResult.Credentals);
            }
            else
            {
                var errorMsg = string.Format("paltform:{0}  ", platform) + "Thirdpart account StartLogin error: login result is null";
                LogService.Error(errorMsg);
                throw new Exception(errorMsg);
            }
        }

        /// <summary>
        /// Maps each local platform to a dialog page name; any other platform leaves it empty and
        /// gets null. The main window is restored, tagged as opened for a third-party login and
        /// brought forward on the UI thread, then the dialog is awaited and the account is read
        /// back from storage, so the result is whatever the dialog saved, or null.
        /// </summary>
        private async Task<ThirdpartAccount> LocalLogin(ThirdpartPlatforms platform)
        {
            var pageName = string.Empty;
            switch (platform)
            {
                case ThirdpartPlatforms.Douyu:
                    pageName = "Account_DouyuLogin";
                    break;
                case ThirdpartPlatforms.Panda:
                    pageName = "Account_PandaLogin";
                    break;
                case ThirdpartPlatforms.Azubu:
                    pageName = "Account_AzubuLogin";
                    break;
            }
            if (!string.IsNullOrEmpty(pageName))
            {
                DesktopHelper.ShowDesktop();
                // BeginInvoke is awaited so the window is visible before the dialog opens centred
                // on its owner.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    var window = Application.Current.MainWindow;
                                    if (window.WindowState == WindowState.Minimized)
                                    {
                                        window.WindowState = WindowState.Normal;
                                    }
                                    ShellData.SetOpenTrigger(window, ShellOpenTriggers.ThirdpartyAccountLogin);

                                    window.Show();
                                    window.Activate();
                                }));

                await
                    DialogService.Show<Notification>(pageName,
                        WindowStartupLocation.CenterOwner, new Notification { Title = "MELRAZO: GAMECASTER" });
                return await GetLocalAccount(platform);
            }
            else
                return null;
        }

        /// <summary>
        /// Disconnects only a connected account; a not-connected one raises the logged-out event at
        /// once so listeners still see the logout. A caller that finds a disconnect in flight skips
        /// Disconnect and waits on the same handle. For connected accounts the logged-out event
        /// comes from DisconnectComplete.
        /// </summary>
        private async Task Logout(ThirdpartPlatforms platform)
        {
            Ixtelin.AccountManager.ConnectedAccount accountType = NatashaUtility.ToPlatform(platform);
            try
            {
                bool isConnected;
                try
                {
                    isConnected = await Task.Run(() => connectedAccountClient.IsConnected(accountType));
                }
                catch (Exception ex)
                {
                    throw new AccountSDKException(ex);
                }
                if (isConnected)
                {
                    // The caller that finds the handle set resets it and becomes the one that
                    // calls Disconnect.
                    if (_logoutResetEvent.IsSet)
                    {
                        _logoutResetEvent.Reset();
                        try
                        {
                            await Task.Run(() => connectedAccountClient.Disconnect(accountType));
                        }
                        catch (Exception ex)
                        {
                            // Released so later logouts do not wait for an event that will not
                            // come.
                            _logoutResetEvent.Set();
                            throw new AccountSDKException(ex);
                        }
                    }

                    // Returns only after DisconnectComplete sets the handle.
                    await Task.Run(() =>
                    {
                        _logoutResetEvent.Wait();
                    });
                }
                else
                {
                    RaiseeThirdpartAccountLoggedOutEvent(platform);
                    return;
                }
            }
            catch (Exception ex)
            {
                var errorMsg = string.Format("paltform:{0}  ", platform) + "Thirdpart account Disconnect error: ";
                LogService.Error(errorMsg + ex.Message + ex.StackTrace);
                throw new Exception(errorMsg, ex);
            }
        }

        /// <summary>
        /// Deleting the platform's file is what makes GetLocalAccount return null afterwards;
        /// delete errors are logged and not rethrown.
        /// </summary>
        private async Task LocalLogout(ThirdpartPlatforms platform)
        {
            await Task.Run(() =>
            {
                try
                {
                    StorageService.DeleteFile(StorageFolders.Thirdpart, string.Empty, platform.ToString());
                }
                catch (Exception ex)
                {
                    LogService.Error("LocalLogout failed:" + platform + ex.Message + ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Rejects an Unknown account or an empty token before touching any handle; GetAccount
        /// calls this on a pool thread.
        /// </summary>
        private async Task<ThirdpartAccount> RefreshToken(Ixtelin.AccountManager.ConnectedAccount accountType,
            string refreshToken)
        {
            if (accountType == Ixtelin.AccountManager.ConnectedAccount.Unknown
                || string.IsNullOrEmpty(refreshToken))
            {
                throw new Exception("refresh token failed: params error accountType: " + accountType + " token:" +
                                    refreshToken);
            }

            // This uses the same single-request scheme as Login, so overlapping refreshes of one
            // account share one SDK call.
            bool start;
            lock (connectObj)
            {
                start = _refreshTokenResetEvent.IsSet;
                if (start)
                {
                    _refreshTokenResetEvent.Reset();
                    _refreshTokenResult = null;
                    _refreshTokenAccount = accountType;
                }
            }
            if (start)
            {
                try
                {
                    // The new credentials arrive through ConnectComplete, the same event that ends
                    // logins.
                    await Task.Run(() => connectedAccountClient.StartRefreshToken(accountType, refreshToken));
                }
                catch (Exception ex)
                {
                    // Released so a failed start does not block later refreshes; waiters then find
                    // a null result.
                    _refreshTokenResetEvent.Set();
                    var errorMsg = "refresh token failed: ";
                    LogService.Error(errorMsg + ex.Message + ex.StackTrace);
                    throw new AccountSDKException(errorMsg, ex);
                }
            }

            await Task.Run(() =>
            {
                _refreshTokenResetEvent.Wait();
            });
            ConnectCompletedEventArgs refreshTokenResult;
            Ixtelin.AccountManager.ConnectedAccount pendingAccount;
            lock (connectObj)
            {
                refreshTokenResult = _refreshTokenResult;
                pendingAccount = _refreshTokenAccount;
            }
            // The refresh waited on, or the one started since, is another account's, so this
            // account's own starts now.
            if (pendingAccount != accountType)
            {
                return await RefreshToken(accountType, refreshToken);
            }
            // Null here means the starter's StartRefreshToken threw after this waiter began
            // waiting.
            if (refreshTokenResult != null)
            {
                LogService.Info("refresh token complete, result : " + refreshTokenResult.Result);
                if (refreshTokenResult.Result != LoginResult.Success)
                    throw new Exception("refresh token failed");
                return NatashaUtility.ToThirdpartAccount(refreshTokenResult.Credentals);
            }
            else
            {
                LogService.Error("refresh token error: login result is null");
                throw new Exception("refresh token error: login result is null");
            }
        }

        /// <summary>
        /// Publishes only when EventService returns a publisher; ConnectComplete calls this on
        /// every successful connect, login or refresh.
        /// </summary>
        private void RaiseThirdpartAccountLoggedInEvent(ThirdpartAccount account)
        {
            var publisher = EventService.GetEvent<ThirdpartAccountLoggedInEvent>();
            if (publisher != null)
            {
                publisher.Publish(account);
            }
        }

        /// <summary>
        /// Called by Logout for an account that was not connected and by DisconnectComplete.
        /// </summary>
        private void RaiseeThirdpartAccountLoggedOutEvent(ThirdpartPlatforms platform)
        {
            var publisher = EventService.GetEvent<ThirdpartAccountLoggedOutEvent>();
            if (publisher != null)
            {
                publisher.Publish(platform);
            }
        }

        #endregion

        #region Sdk Event Handler

        /// <summary>
        /// Raises the logged-out event for the account the SDK names whether or not a Logout is
        /// waiting, then frees the logout handle so waiting Logout calls return.
        /// </summary>
        private void ConnectedAccountClient_DisconnectComplete(object sender, DisconnectEventArgs e)
        {
            RaiseeThirdpartAccountLoggedOutEvent(NatashaUtility.ToPlatform(e.Account));
            if (!_logoutResetEvent.IsSet)
            {
                _logoutResetEvent.Set();
            }
        }

        /// <summary>
        /// One event completes both a login and a token refresh. The result goes to the request
        /// for the account it names; a result without credentials goes to both. Each result field
        /// is set before its handle is released, so a waiter never reads a stale result.
        /// </summary>
        private void ConnectedAccountClient_ConnectComplete(object sender, ConnectCompletedEventArgs e)
        {
            // Listeners hear of any success, login or refresh, before waiters are released.
            if (e.Result == LoginResult.Success)
            {
                var account = NatashaUtility.ToThirdpartAccount(e.Credentals);
                RaiseThirdpartAccountLoggedInEvent(account);
            }
            lock (connectObj)
            {
                // Only a pending request takes a result. Example: a login pending for account A
                // and a refresh for account B; a success for B sets only the refresh handle, while
                // a result with null credentials sets both.
                if (!_loginResetEvent.IsSet && (e.Credentals == null || e.Credentals.Account == _loginAccount))
                {
                    _loginResult = e;
                    _loginResetEvent.Set();
                }
                if (!_refreshTokenResetEvent.IsSet && (e.Credentals == null || e.Credentals.Account == _refreshTokenAccount))
                {
                    _refreshTokenResult = e;
                    _refreshTokenResetEvent.Set();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// XML helpers built on XmlSerializer, used for the locally stored accounts; each wraps any
    /// failure in a plain Exception with the original inside.
    /// </summary>
    public static class UtilityHelper
    {
        #region Members
        /// <summary>
        /// Writes the XML into a memory stream, rewinds it and reads the whole stream back as a
        /// string.
        /// </summary>
        internal static string Serialize<T>(T obj)
        {
            try
            {
                var ms = new MemoryStream();
                var serializer = new XmlSerializer(typeof(T));
                try
                {
                    serializer.Serialize(ms, obj);
                }
                catch (InvalidOperationException)
                {
                    throw;
                }
                // Without the rewind ReadToEnd starts past the written data and returns an empty
                // string.
                ms.Position = 0;
                var sr = new StreamReader(ms);
                var retXml = sr.ReadToEnd();
                sr.Dispose();
                ms.Dispose();
                return retXml;
            }
            catch (Exception ex) {
                throw new Exception("Serialize failed :", ex);
            }

        }

        /// <summary>
        /// A null string makes the StringReader constructor throw, which is wrapped like a parse
        /// error; callers such as GetLocalAccount check for null first.
        /// </summary>
        internal static T Deserialize<T>(string str)
        {
            T retModel = default(T);
            try
            {
                using (var sr = new StringReader(str))
                {
                    var serializer = new XmlSerializer(typeof(T));
                    retModel = (T)serializer.Deserialize(sr);
                }
            }
            catch (Exception ex) {
                throw new Exception("Deserialize failed ", ex);
            }
            return retModel;
        }
        #endregion
    }
}
