/*
 * View-model base that links one game platform to the deals service and lets the user choose
 * whether its wishlist and owned games are synchronized. Connect either signs in through the
 * third-party account service (the BattleNet path) or raises a login dialog through LoginRequest
 * and continues in OnLoginClosed. Both paths call ConnectToPlatformAsync, which asks the service
 * to connect, polls sync progress every three seconds and then reads the stored settings to decide
 * whether the platform counts as connected. Disconnect and the two sync toggles write straight to
 * the service. The busy flags start true, so nothing is written until Initialize has loaded the
 * server state. Release sets a flag that is checked after most service awaits, so results that
 * arrive late are dropped.
 */
namespace MelraZo.Modules.Deals.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using Microsoft.Practices.Prism.Mvvm;
    using MelraZo.Common.Common;
    using MelraZo.Common.Logging;
    using MelraZo.Interfaces.Account;
    using MelraZo.Interfaces.Account.Model;
    using MelraZo.Interfaces.Deals;
    using MelraZo.Interfaces.Deals.Interfaces;
    using MelraZo.Interfaces.Deals.Modes;
    using MelraZo.Toolkit.Interactivity;
    using Ixtelin.Toolkit.Controls;
    using Ixtelin.Toolkit.Language;

    /// <summary>
    /// The class for PlatformSyncViewModel view.
    /// </summary>
    public abstract class PlatformSyncViewModel : BindableBase, IRelease
    {
        #region Fields

        /// <summary>
        /// Resolved once in the constructor from IocService and used by every server call in this
        /// class.
        /// </summary>
        private IDealsService _dealsService;
        /// <summary>
        /// Set only by Release; checked after awaits so work that finishes after release returns
        /// without touching the remaining view-model state.
        /// </summary>
        private bool _isDisposed;

        #region PropertyName

        /// <summary>
        /// The Platform property name.
        /// </summary>
        public const string PlatformPropertyName = "Platform";

        /// <summary>
        /// Fixed at construction; Platform exposes it read-only, and every service call either
        /// passes it or filters by it.
        /// </summary>
        private GamePlatforms _platform;

        /// <summary>
        /// The IsConnected property name.
        /// </summary>
        public const string IsConnectedPropertyName = "IsConnected";

        private bool _isConnected;

        /// <summary>
        /// The IsSyncWishlist property name.
        /// </summary>
        public const string IsSyncWishlistPropertyName = "IsSyncWishlist";

        private bool _isSyncWishlist;

        /// <summary>
        /// The IsSyncWishlistBusy property name.
        /// </summary>
        public const string IsSyncWishlistBusyPropertyName = "IsSyncWishlistBusy";

        /// <summary>
        /// Starts true so that setting IsSyncWishlist before Initialize only stores the flag:
        /// SetIsSyncWishlistInner returns early while busy, and Initialize clears the flag when it
        /// reaches its end.
        /// </summary>
        private bool _isSyncWishlistBusy = true;

        /// <summary>
        /// The IsSyncWishlistAvailable property name.
        /// </summary>
        public const string IsSyncWishlistAvailablePropertyName = "IsSyncWishlistAvailable";

        /// <summary>
        /// Only stored and notified here; no code in this class reads it.
        /// </summary>
        private bool _isSyncWishlistAvailable = true;

        /// <summary>
        /// The IsSyncGames property name.
        /// </summary>
        public const string IsSyncGamesPropertyName = "IsSyncGames";

        private bool _isSyncGames;

        /// <summary>
        /// The IsSyncGamesBusy property name.
        /// </summary>
        public const string IsSyncGamesBusyPropertyName = "IsSyncGamesBusy";

        /// <summary>
        /// Plays the same role for games as the wishlist busy flag: while true, SetIsSyncGamesInner
        /// does nothing, until Initialize reaches its end.
        /// </summary>
        private bool _isSyncGamesBusy = true;

        /// <summary>
        /// The IsSyncGamesAvailable property name.
        /// </summary>
        public const string IsSyncGamesAvailablePropertyName = "IsSyncGamesAvailable";

        private bool _isSyncGamesAvailable = true;

        #endregion PropertyName

        /// <summary>
        /// Raised by Connect for every platform except BattleNet; OnLoginClosed is passed as the
        /// callback that runs when the interaction closes.
        /// </summary>
        private InteractionRequest<PlatformLoginNotification> _loginRequest = new InteractionRequest<PlatformLoginNotification>();

        #endregion Fields

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformSyncViewModel"/> class.
        /// </summary>
        /// <param name="platform">The platform.</param>
        public PlatformSyncViewModel(GamePlatforms platform)
        {
            this._platform = platform;
            // Resolved from the container, so derived classes pass only the platform to this
            // constructor.
            this._dealsService = IocService.GetInstance<IDealsService>();
        }

        #endregion Ctor

        #region Properties

        /// <summary>
        /// Gets or sets the platform of Connect.
        /// </summary>
        public GamePlatforms Platform
        {
            get { return this._platform; }
        }

        /// <summary>
        /// Gets or sets IsConnected of Connect.
        /// </summary>
        public bool IsConnected
        {
            get { return this._isConnected; }
            set
            {
                // Equal values return early, so repeated assignments raise no PropertyChanged.
                if (this._isConnected == value)
                {
                    return;
                }

                this._isConnected = value;
                this.OnPropertyChanged(IsConnectedPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets IsSyncWishlist of Connect.
        /// </summary>
        public bool IsSyncWishlist
        {
            get
            {
                return this._isSyncWishlist;
            }

            set
            {
                if (this._isSyncWishlist == value)
                {
                    return;
                }

                this._isSyncWishlist = value;
                this.OnPropertyChanged(IsSyncWishlistPropertyName);
                // Runs after the change notification and pushes the choice to the service unless
                // the busy flag is set. This is how Connect, Disconnect and a failed update change
                // the flag without writing it back.
                this.SetIsSyncWishlistInner(value);
            }
        }

        /// <summary>
        /// Gets IsSyncWishlistBusy of Connect.
        /// </summary>
        public bool IsSyncWishlistBusy
        {
            get
            {
                return this._isSyncWishlistBusy;
            }

            // Private, so only this class marks a wishlist write as in flight; Connect and
            // Disconnect bypass it by writing the field directly, which raises no notification.
            private set
            {
                if (this._isSyncWishlistBusy == value)
                {
                    return;
                }

                this._isSyncWishlistBusy = value;
                this.OnPropertyChanged(IsSyncWishlistBusyPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets IsSyncWishlistAvailable of Connect.
        /// </summary>
        public bool IsSyncWishlistAvailable
        {
            get
            {
                return this._isSyncWishlistAvailable;
            }

            set
            {
                if (this._isSyncWishlistAvailable == value)
                {
                    return;
                }

                this._isSyncWishlistAvailable = value;
                this.OnPropertyChanged(IsSyncWishlistAvailablePropertyName);
            }
        }

        /// <summary>
        /// Gets or sets IsSyncGames of Connect.
        /// </summary>
        public bool IsSyncGames
        {
            get
            {
                return this._isSyncGames;
            }

            set
            {
                if (this._isSyncGames == value)
                {
                    return;
                }

                this._isSyncGames = value;
                this.OnPropertyChanged(IsSyncGamesPropertyName);
                // As with the wishlist setter, the service write happens only when IsSyncGamesBusy
                // is false.
                this.SetIsSyncGamesInner(value);
            }
        }

        /// <summary>
        /// Gets IsSyncGamesBusy of Connect.
        /// </summary>
        public bool IsSyncGamesBusy
        {
            get
            {
                return this._isSyncGamesBusy;
            }

            private set
            {
                if (this._isSyncGamesBusy == value)
                {
                    return;
                }

                this._isSyncGamesBusy = value;
                this.OnPropertyChanged(IsSyncGamesBusyPropertyName);
            }
        }

        /// <summary>
        /// Gets or sets IsSyncGamesAvailable of Connect.
        /// </summary>
        public bool IsSyncGamesAvailable
        {
            get
            {
                return this._isSyncGamesAvailable;
            }

            set
            {
                if (this._isSyncGamesAvailable == value)
                {
                    return;
                }

                this._isSyncGamesAvailable = value;
                this.OnPropertyChanged(IsSyncGamesAvailablePropertyName);
            }
        }

        /// <summary>
        /// Gets LoginRequest of Connect.
        /// </summary>
        public InteractionRequest<PlatformLoginNotification> LoginRequest
        {
            get
            {
                return this._loginRequest;
            }
        }

        #endregion Properties

        #region Connect

        /// <summary>
        /// The IsDuringConnect property name.
        /// </summary>
        public const string IsDuringConnectPropertyName = "IsDuringConnect";

        private bool _isDuringConnect;

        /// <summary>
        /// Gets IsDuringConnect of Connect.
        /// </summary>
        public bool IsDuringConnect
        {
            get { return this._isDuringConnect; }
        }

        #region Command

        /// <summary>
        /// Created lazily by ConnectCommand; RaiseConnectCanExecuteChanged skips it while it is
        /// still null.
        /// </summary>
        private DelegateCommand _connectCommand;

        /// <summary>
        /// Gets a command of exec Connect.
        /// </summary>
        public ICommand ConnectCommand
        {
            get
            {
                if (this._connectCommand == null)
                {
                    // CanConnect is re-queried each time RaiseConnectCanExecuteChanged runs.
                    this._connectCommand = new DelegateCommand(this.Connect, this.CanConnect);
                }

                return this._connectCommand;
            }
        }

        private async void Connect()
        {
            // Only the BattleNet path finishes connecting inside this method. The dialog path
            // leaves IsDuringConnect set for OnLoginClosed to clear, so finally checks this flag
            // first.
            var isOutLogin = false;
            try
            {
                // Returns before SetIsDuringConnect, so finally has nothing to undo.
                if (this._isConnected)
                {
                    return;
                }

                this.SetIsDuringConnect(true);

                if (this._platform == GamePlatforms.BattleNet)
                {
                    isOutLogin = true;
                    var thirdpartAccountService = IocService.GetInstance<IThirdpartAccountService>();
                    if (thirdpartAccountService == null)
                    {
                        // This return still clears IsDuringConnect in finally, because isOutLogin
                        // is already true.
                        return;
                    }

                    // An already linked account is used first; LoginAsync is awaited only when
                    // GetAccountAsync yields null.
                    var account =
                        await thirdpartAccountService.GetAccountAsync(ThirdpartPlatforms.Battlenet) ??
                        await thirdpartAccountService.LoginAsync(ThirdpartPlatforms.Battlenet);

                    // True means polling ended without a failure status and the server settings
                    // mark wishlist or games, or both, as synced for this platform.
                    if (await this.ConnectToPlatformAsync(account.UserID))
                    {
                        this.IsConnected = true;
                        // Writing the busy field first makes the IsSyncWishlist setter skip
                        // SetIsSyncWishlistInner, so the flag is shown but not written back; the
                        // field is then restored without a Busy notification.
                        this._isSyncWishlistBusy = true;
                        this.IsSyncWishlist = true;
                        this._isSyncWishlistBusy = false;

                        this._isSyncGamesBusy = true;
                        this.IsSyncGames = true;
                        this._isSyncGamesBusy = false;
                    }
                }
                else
                {
                    // The notification carries the title text and the platform; OnLoginClosed
                    // later reads UserID from this same object.
                    var notification = new PlatformLoginNotification
                    {
                        Title = LanguageService.GetText("Deals_ImportWishlist", TextCases.Title),
                        Platform = this._platform,
                    };

                    this._loginRequest.Raise(notification, this.OnLoginClosed);
                }
            }
            catch (Exception e)
            {
                // Any failure here is logged and a generic retry message is shown; IsConnected
                // keeps its previous value.
                LogService.Error(e.ToString());
                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                if (isOutLogin)
                {
                    this.SetIsDuringConnect(false);
                    // CanDisconnect depends on IsConnected, so the disconnect command is
                    // re-queried after each connect attempt.
                    this.RaiseDisconnectCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Raises when the login view has closed, use for Steam and Origin.
        /// </summary>
        /// <param name="notification">The login information.</param>
        protected async void OnLoginClosed(PlatformLoginNotification notification)
        {
            try
            {
                // A null or empty UserID makes ConnectToPlatformAsync return false at once,
                // leaving the state unchanged.
                if (await this.ConnectToPlatformAsync(notification.UserID))
                {
                    this.IsConnected = true;
                    this._isSyncWishlistBusy = true;
                    this.IsSyncWishlist = true;
                    this._isSyncWishlistBusy = false;
                    this._isSyncGamesBusy = true;
                    this.IsSyncGames = true;
                    this._isSyncGamesBusy = false;
                }
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                // Runs on every outcome and ends the IsDuringConnect period that Connect began
                // before raising the dialog.
                this.SetIsDuringConnect(false);
                this.RaiseDisconnectCanExecuteChanged();
            }
        }

        private async Task<bool> ConnectToPlatformAsync(string userID)
        {
            // Null or empty IDs return before any service call is made.
            if (string.IsNullOrEmpty(userID))
            {
                return false;
            }

            await this._dealsService.ConnectToPlatformAsync(this._platform, userID);
            // A check like this follows each await in the polling, so a released view-model stops
            // and returns false.
            if (this._isDisposed)
            {
                return false;
            }

            PlatformSyncProgress progress = null;
            var isProgressFailed = false;
            // The loop waits 3000 ms before each progress request, so even a finished sync costs
            // one delay. For example, three Syncing replies followed by a final one take four
            // delays, about 12 seconds.
            do
            {
                await Task.Delay(3000);
                if (this._isDisposed)
                {
                    return false;
                }

                try
                {
                    progress = await this._dealsService.GetPlatformSyncWishlistProgressAsync(this._platform);

                    if (this._isDisposed)
                    {
                        return false;
                    }
                }
                catch (DealsServerException e)
                {
                    // A server error ends polling with no usable status and skips the status
                    // checks below, so the result depends only on the stored settings.
                    LogService.Warn(string.Format("GetPlatformSyncWishlistProgressAsync failed:\r\n{0}", e));
                    isProgressFailed = true;
                    break;
                }
            }
            while (progress.Status == PlatformSyncStatuses.Syncing);

            if (!isProgressFailed)
            {
                // Both failure statuses show the same message and return false without reading the
                // settings.
                if (progress.Status == PlatformSyncStatuses.AccountNameNotExist)
                {
                    LogService.Error("Sync platform failed, account name not exist");
                    MelraZoMessageBox.Show(LanguageService.GetText("Deals_NoPermissionOrProfileNameNotExist"));
                    return false;
                }

                if (progress.Status == PlatformSyncStatuses.PermissionError)
                {
                    LogService.Error("Sync platform failed, premission error");
                    MelraZoMessageBox.Show(LanguageService.GetText("Deals_NoPermissionOrProfileNameNotExist"));
                    return false;
                }

                LogService.Info(string.Format("GetPlatformSyncWishlistProgressAsync return:{0}", progress.Status));
            }

            // Settings for all platforms are fetched and filtered to this one; a missing entry
            // counts as not connected.
            var settings = (await this._dealsService.GetPlatformSyncSettingsAsync()).FirstOrDefault(p => p.Platform == this._platform);
            return settings != null && (settings.IsSyncGames || settings.IsSyncWishlist);
        }

        private bool CanConnect()
        {
            // Connect is enabled only while idle and not connected. The IsConnected setter does
            // not raise CanExecuteChanged, so the surrounding methods raise it after changing
            // state.
            return !this._isDuringConnect && !this._isConnected;
        }

        private void SetIsDuringConnect(bool isDuring)
        {
            // The field is written before RaiseConnectCanExecuteChanged so that CanConnect sees
            // the new value.
            this._isDuringConnect = isDuring;
            this.RaiseConnectCanExecuteChanged();
            this.OnPropertyChanged(IsDuringConnectPropertyName);
        }

        private void RaiseConnectCanExecuteChanged()
        {
            if (this._connectCommand != null)
            {
                this._connectCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion Command

        #endregion Connect

        #region Disconnect

        /// <summary>
        /// The IsDuringDisconnect property name.
        /// </summary>
        public const string IsDuringDisconnectPropertyName = "IsDuringDisconnect";

        private bool _isDuringDisconnect;

        /// <summary>
        /// Gets IsDuringDisconnect of Connect.
        /// </summary>
        public bool IsDuringDisconnect
        {
            get { return this._isDuringDisconnect; }
        }

        #region Command

        private DelegateCommand _disconnectCommand;

        /// <summary>
        /// Gets a command of exec Connect.
        /// </summary>
        public ICommand DisconnectCommand
        {
            get
            {
                if (this._disconnectCommand == null)
                {
                    this._disconnectCommand = new DelegateCommand(this.Disconnect, this.CanDisconnect);
                }

                return this._disconnectCommand;
            }
        }

        private async void Disconnect()
        {
            try
            {
                // The busy state is set before the connected check, so even the early return
                // passes through finally, which clears it.
                this.SetIsDuringDisconnect(true);
                if (!this._isConnected)
                {
                    return;
                }

                // A single service call unlinks the platform. The flags below are cleared locally
                // with their busy fields set, so no per-flag writes follow.
                await this._dealsService.DisconnectFromPlatformAsync(this._platform);
                if (this._isDisposed)
                {
                    return;
                }

                this.IsConnected = false;
                this._isSyncGamesBusy = true;
                this.IsSyncGames = false;
                this._isSyncGamesBusy = false;
                this._isSyncWishlistBusy = true;
                this.IsSyncWishlist = false;
                this._isSyncWishlistBusy = false;
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                this.SetIsDuringDisconnect(false);
                // CanConnect depends on IsConnected, so the connect command is re-queried after
                // every disconnect attempt.
                this.RaiseConnectCanExecuteChanged();
            }
        }

        private bool CanDisconnect()
        {
            return !this._isDuringDisconnect && this._isConnected;
        }

        private void SetIsDuringDisconnect(bool isDuring)
        {
            this._isDuringDisconnect = isDuring;
            this.RaiseDisconnectCanExecuteChanged();
            this.OnPropertyChanged(IsDuringDisconnectPropertyName);
        }

        private void RaiseDisconnectCanExecuteChanged()
        {
            if (this._disconnectCommand != null)
            {
                this._disconnectCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion Command

        #endregion Disconnect

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public async void Initialize()
        {
            // The server is checked only when a flag was set true before this call, for example
            // through a setter while busy. Otherwise the method only clears the busy flags so that
            // toggles start writing to the service.
            if (this._isSyncWishlist || this._isSyncGames)
            {
                this.SetIsDuringConnect(true);
                try
                {
                    PlatformSyncProgress progress = null;
                    var isProgressFailed = false;
                    // Unlike ConnectToPlatformAsync, this loop polls first and waits 3000 ms only
                    // after a Syncing reply, so an already finished sync returns without delay.
                    while (true)
                    {
                        try
                        {
                            progress = await this._dealsService.GetPlatformSyncWishlistProgressAsync(this._platform);
                        }
                        catch (DealsServerException e)
                        {
                            LogService.Warn(string.Format("GetPlatformSyncWishlistProgressAsync failed.\r\n{0}", e));
                            isProgressFailed = true;
                            break;
                        }

                        if (this._isDisposed)
                        {
                            // Returning on release still runs finally, but skips the busy-flag
                            // reset at the end of the method, so both toggles stay blocked.
                            return;
                        }

                        if (progress.Status == PlatformSyncStatuses.Syncing)
                        {
                            await Task.Delay(3000);
                            if (this._isDisposed)
                            {
                                return;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Status problems are only logged here; the outcome comes from the settings
                    // read next.
                    if (!isProgressFailed)
                    {
                        if (progress.Status == PlatformSyncStatuses.AccountNameNotExist)
                        {
                            LogService.Warn("Sync platform failed, account name not exist");
                        }
                        else if (progress.Status == PlatformSyncStatuses.PermissionError)
                        {
                            LogService.Warn("Sync platform failed, premission error");
                        }
                        else
                        {
                            LogService.Info(string.Format("GetPlatformSyncWishlistProgressAsync return:{0}", progress.Status));
                        }
                    }

                    var settings = (await this._dealsService.GetPlatformSyncSettingsAsync()).FirstOrDefault(p => p.Platform == this._platform);
                    this.IsConnected = settings != null && (settings.IsSyncGames || settings.IsSyncWishlist);
                    // The fields are written directly and notified by hand, so SetIsSyncGamesInner
                    // and SetIsSyncWishlistInner are not invoked and nothing is written back.
                    this._isSyncGames = settings != null && settings.IsSyncGames;
                    this._isSyncWishlist = settings != null && settings.IsSyncWishlist;
                    this.OnPropertyChanged(IsSyncGamesPropertyName);
                    this.OnPropertyChanged(IsSyncWishlistPropertyName);
                }
                catch (Exception e)
                {
                    LogService.Error(string.Format("Platform connect failed.\r\n{0}", e));
                    // Any failure, including in the settings read, shows the platform as
                    // disconnected without a message.
                    this.IsConnected = false;
                }
                finally
                {
                    this.SetIsDuringConnect(false);
                    this.RaiseDisconnectCanExecuteChanged();
                }
            }

            // Set through the setters so the view is notified; from this point the user's toggles
            // reach the service.
            this.IsSyncGamesBusy = false;
            this.IsSyncWishlistBusy = false;
        }

        /// <summary>
        /// Releases this instance.
        /// </summary>
        public void Release()
        {
            // Only raises the flag; pending service calls keep running, and their results are
            // ignored wherever the flag is checked.
            this._isDisposed = true;
        }

        private async void SetIsSyncWishlistInner(bool value)
        {
            // A write already in flight, or the initial busy state, makes this a no-op. That guard
            // is what lets other code change the flag without a service call.
            if (this.IsSyncWishlistBusy)
            {
                return;
            }

            try
            {
                this.IsSyncWishlistBusy = true;
                await this._dealsService.SetPlatformIsSyncWishlistAsync(this._platform, value);
                if (this._isDisposed)
                {
                    return;
                }

                // With both sync options off, the platform is treated as disconnected and Connect
                // is re-enabled.
                if (!this._isSyncWishlist && !this._isSyncGames)
                {
                    this.IsConnected = false;
                    this.RaiseConnectCanExecuteChanged();
                }
            }
            catch (Exception e)
            {
                // The revert happens while the busy flag is still true, so the setter stores and
                // notifies the old value but skips this method and attempts no second write.
                this.IsSyncWishlist = !value;
                LogService.Error(e.ToString());
                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                // Cleared even when the release check returned early from the try block.
                this.IsSyncWishlistBusy = false;
            }
        }

        /// <summary>
        /// Sets whether the games of the platform are synchronized.
        /// </summary>
        /// <param name="value">Whether to synchronize the games.</param>
        public async void SetIsSyncGamesInner(bool value)
        {
            // Same guard as the wishlist version; because this method is public, outside callers
            // are also ignored while busy.
            if (this.IsSyncGamesBusy)
            {
                return;
            }

            try
            {
                this.IsSyncGamesBusy = true;
                await this._dealsService.SetPlatformIsSyncGamesAsync(this._platform, value);
                if (this._isDisposed)
                {
                    return;
                }

                if (!this._isSyncWishlist && !this._isSyncGames)
                {
                    this.IsConnected = false;
                    this.RaiseConnectCanExecuteChanged();
                }
            }
            catch (Exception e)
            {
                // The revert happens while busy, so the setter does not write the old value back
                // to the service.
                this.IsSyncGames = !value;
                LogService.Error(e.ToString());
                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                this.IsSyncGamesBusy = false;
            }
        }

        #region Abstract

        /// <summary>
        /// Gets the LoginViewType of Platform.
        /// </summary>
        public abstract Type LoginViewType { get; }

        #endregion Abstract
    }
}
