/*
 * Backs a games page: it wraps each game from IGamesService in a GameItem and holds the items in
 * the Games and InstalledGames collections, which it keeps in step with found, hidden, deleted,
 * setting-changed and scan events. Initialize either waits for GameServiceInitializedEvent and
 * then runs again, or creates the collections, subscribes the event handlers and calls
 * GetGameList. GetGameList adds the stored games or, when there are none, starts a scan whose
 * results come back through the same events. Lookups, additions and removals of single items take
 * syncObject, and both collections share the same GameItem instances. Each command pairs an action
 * with an IsDuring flag that is set before the work, cleared in a finally block and read by its
 * CanExecute, so the command reports false while it runs.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Ixtelin.Common.Storage;
using Ixtelin.Toolkit.Language;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Modules.Games.Models;
using MelraZo.Toolkit.Interactivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Data;
using Timer = System.Timers.Timer;
using Game = MelraZo.Interfaces.Games.Models.Game;
using ZSilverGame = MelraZo.Interfaces.Deals.Modes.Game;

namespace MelraZo.Modules.Games.ViewModels
{
    /// <summary>
    /// With the NonShared creation policy, MEF builds a new instance of this view model for each
    /// import instead of sharing one.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MyGamesViewModel : PageBase
    {
        /// <summary>
        /// AllowDefault lets composition succeed when no IDealsService export exists; dealsService
        /// is then null.
        /// </summary>
        [ImportingConstructor]
        public MyGamesViewModel(IGamesService service, [Import(AllowDefault = true)] IDealsService dealsService)
        {
            gameService = service;
            this.dealsService = dealsService;
        }

        #region Properties

        /// <summary>
        /// Set once by the constructor and used by loading, scanning, launching and the CanExecute
        /// checks.
        /// </summary>
        IGamesService gameService = null;

        IDealsService dealsService = null;
        /// <summary>
        /// Lock for the single-item lookups, additions and removals on Games and InstalledGames, so
        /// a scan event and a reload do not walk and change the lists at the same time.
        /// </summary>
        object syncObject = new object();

        public const string InstalledGamesCVSPropertyName = "InstalledGamesCVS";
        /// <summary>
        /// Becomes true after GetGameList adds stored games, or after the first scan that finishes
        /// with installed games; SetSortFilter does nothing while it is false, and
        /// OnGameScanFinished applies the first sort only while it is false.
        /// </summary>
        bool isInit = false;
        private CollectionViewSource _installedGamesCVS;
        /// <summary>
        /// Assigned through this setter; this class only reads it, to set sort keys and to
        /// re-attach the filter handler that makes the view refresh.
        /// </summary>
        public CollectionViewSource InstalledGamesCVS
        {
            get { return this._installedGamesCVS; }
            set
            {
                if (this._installedGamesCVS == value)
                {
                    return;
                }

                this._installedGamesCVS = value;
                this.OnPropertyChanged(InstalledGamesCVSPropertyName);

            }
        }

        public const string AllGamesCVSPropertyName = "AllGamesCVS";
        private CollectionViewSource _allGamesCVS;
        /// <summary>
        /// Same pattern as InstalledGamesCVS, for the view over every game; SetSortFilter checks
        /// this one for null before it touches either view.
        /// </summary>
        public CollectionViewSource AllGamesCVS
        {
            get { return this._allGamesCVS; }
            set
            {
                if (this._allGamesCVS == value)
                {
                    return;
                }

                this._allGamesCVS = value;
                this.OnPropertyChanged(AllGamesCVSPropertyName);

            }
        }

        /// <summary>
        /// Overrides PageBase to report true for every instance of this page.
        /// </summary>
        public override bool IsCache
        {
            get
            {
                return true;
            }
        }

        public const string GameFilterPropertyName = "GameFilter";
        /// <summary>
        /// Starts on the installed-games filter; SortFilter reads this value each time the view
        /// asks whether an item passes.
        /// </summary>
        private GameFilters _gameFilter = GameFilters.InstalledGames;
        public GameFilters GameFilter
        {
            get { return this._gameFilter; }

            set
            {
                if (this._gameFilter == value)
                {
                    return;
                }

                this._gameFilter = value;
                this.OnPropertyChanged(GameFilterPropertyName);

            }
        }

        public const string SteamInstalledPropertyName = "SteamInstalled";
        private bool _steamInstalled = false;
        public bool SteamInstalled
        {
            get { return this._steamInstalled; }

            set
            {
                if (this._steamInstalled == value)
                {
                    return;
                }

                this._steamInstalled = value;
                this.OnPropertyChanged(SteamInstalledPropertyName);

            }
        }

        private ObservableCollection<GameItem> _games;
        /// <summary>
        /// Unlike the other setters, this one raises PropertyChanged even when the same collection
        /// is assigned again.
        /// </summary>
        public ObservableCollection<GameItem> Games
        {
            get { return this._games; }

            set
            {
                this._games = value;
                this.OnPropertyChanged("Games");

            }
        }
        public const string InstalledGamesPropertyName = "InstalledGames";
        private ObservableCollection<GameItem> _installedGames;
        /// <summary>
        /// Holds the same GameItem instances as Games; AddGame adds to both lists, and the hide and
        /// delete handlers remove from both.
        /// </summary>
        public ObservableCollection<GameItem> InstalledGames
        {
            get { return this._installedGames; }

            set
            {
                if (this._installedGames == value)
                {
                    return;
                }

                this._installedGames = value;
                this.OnPropertyChanged(InstalledGamesPropertyName);

            }
        }

        public const string IsScanningPropertyName = "IsScanning";
        private bool _isScanning = false;
        /// <summary>
        /// Set true by ReScan, GetGameList and OnGameScanStarted, and set false only in
        /// OnGameScanFinished; CanReScan stays false while it is true.
        /// </summary>
        public bool IsScanning
        {
            get { return this._isScanning; }

            set
            {
                if (this._isScanning == value)
                {
                    return;
                }

                // The logged value is the one being replaced, read before the field is assigned.
                LogService.Info("MyGameViewModel: SetIsScanning: " + this._isScanning.ToString());

                this._isScanning = value;
                this.OnPropertyChanged(IsScanningPropertyName);

            }
        }

        public const string IsInListViewModePropertyName = "IsInListViewMode";
        private bool _isInListViewMode = false;
        public bool IsInListViewMode
        {
            get { return this._isInListViewMode; }

            set
            {
                if (this._isInListViewMode == value)
                {
                    return;
                }

                this._isInListViewMode = value;
                this.OnPropertyChanged(IsInListViewModePropertyName);

            }
        }

        /// <summary>
        /// AddGame raises this request with a notification; whatever handles it in the view reports
        /// back through the notification's Result before the callback runs.
        /// </summary>
        private InteractionRequest<AddGameNotification> _showAddGameRequest = new InteractionRequest<AddGameNotification>();
        public InteractionRequest<AddGameNotification> ShowAddGameRequest
        {
            get { return this._showAddGameRequest; }
        }

        public const string HasGamesPropertyName = "HasGames";
        /// <summary>
        /// Starts true, so the empty state appears only after a scan finishes with no games or the
        /// last game is deleted.
        /// </summary>
        private bool _hasGames = true;
        public bool HasGames
        {
            get { return this._hasGames; }

            set
            {
                if (this._hasGames == value)
                {
                    return;
                }

                this._hasGames = value;
                this.OnPropertyChanged(HasGamesPropertyName);

            }
        }

        #endregion

        #region command

        public const string IsDuringSyncGamesSettingPropertyName = "IsDuringSyncGamesSetting";
        /// <summary>
        /// Busy flag for the settings command. Like every IsDuring property here, it has no public
        /// setter: only SetIsDuringSyncGamesSetting changes it, so the command state and the
        /// property notification always change together.
        /// </summary>
        private bool _isDuringSyncGamesSetting;
        public bool IsDuringSyncGamesSetting
        {
            get { return this._isDuringSyncGamesSetting; }
        }

        private DelegateCommand _syncGamesSettingCommand;

        public System.Windows.Input.ICommand SyncGamesSettingCommand
        {
            get
            {
                if (this._syncGamesSettingCommand == null)
                {
                    // Created on first access, so the CanExecuteChanged helpers must check for
                    // null before the view has read the command.
                    this._syncGamesSettingCommand = new DelegateCommand(this.SyncGamesSetting, this.CanSyncGamesSetting);
                }
                return this._syncGamesSettingCommand;
            }
        }

        /// <summary>
        /// open 
        /// </summary>
        private void SyncGamesSetting()
        {
            try
            {
                // The flag goes up before the settings dialog opens and comes down in finally, so
                // a throwing ShowSettings still enables the command again.
                SetIsDuringSyncGamesSetting(true);
                DialogService.ShowSettings("Deals_Settings");
            }
            catch (Exception exp)
            {
                LogService.Error("SyncGamesSetting failed:" + exp.Message + exp.StackTrace);
            }
            finally
            {
                SetIsDuringSyncGamesSetting(false);
            }
        }

        private bool CanSyncGamesSetting()
        {
            // The command is available whenever the settings action is not already in progress.
            return this._isDuringSyncGamesSetting == false;
        }

        private void SetIsDuringSyncGamesSetting(bool isDuring)
        {
            // The field is written before CanExecuteChanged is raised, because the command
            // re-queries CanSyncGamesSetting and must read the new value.
            this._isDuringSyncGamesSetting = isDuring;
            this.RaiseSyncGamesSettingCanExecuteChanged();
            this.OnPropertyChanged(IsDuringSyncGamesSettingPropertyName);
        }

        /// <summary>
        /// Invaloidate the CanExecute() of the SyncGamesSetting
        /// </summary>
        private void RaiseSyncGamesSettingCanExecuteChanged()
        {
            // Nothing is raised before the command exists; the first getter call builds it and the
            // view queries CanExecute then.
            if (this._syncGamesSettingCommand != null)
            {
                this._syncGamesSettingCommand.RaiseCanExecuteChanged();
            }
        }


        public const string IsDuringReScanPropertyName = "IsDuringReScan";
        private bool _isDuringReScan;
        public bool IsDuringReScan
        {
            get { return this._isDuringReScan; }
        }

        private DelegateCommand _reScanCommand;

        public System.Windows.Input.ICommand ReScanCommand
        {
            get
            {
                if (this._reScanCommand == null)
                {
                    this._reScanCommand = new DelegateCommand(this.ReScan, this.CanReScan);
                }
                return this._reScanCommand;
            }
        }

        private void ReScan()
        {
            try
            {
                // The returned task is not awaited, so finally clears IsDuringReScan as soon as
                // the scan has been started; IsScanning keeps the command unavailable until
                // OnGameScanFinished resets it.
                SetIsDuringReScan(true);
                this.IsScanning = true;
                // A manual rescan always passes true, whereas GetGameList passes the result of
                // CheckIsNeedScan.
                gameService.StartScanGamesAsync(true);
            }
            catch (Exception exp)
            {
                LogService.Error("Start Scan failed: " + exp.Message + exp.StackTrace);
            }
            finally
            {
                SetIsDuringReScan(false);
            }
        }

        private bool CanReScan()
        {
            // Rescanning needs a service that exists and is initialized, no scan running and no
            // rescan call in progress; the null test comes before IsInitialized so a missing
            // service short-circuits to false.
            return !this._isDuringReScan && this.gameService != null && IsScanning == false && this.gameService.IsInitialized;
        }

        private void SetIsDuringReScan(bool isDuring)
        {
            // Same order as the other setters: store the flag, let the command re-query CanReScan,
            // then notify bindings.
            this._isDuringReScan = isDuring;
            this.RaiseReScanCanExecuteChanged();
            this.OnPropertyChanged(IsDuringReScanPropertyName);
        }

        /// <summary>
        /// Invaloidate the CanExecute() of the ReScan
        /// </summary>
        private void RaiseReScanCanExecuteChanged()
        {
            if (this._reScanCommand != null)
            {
                this._reScanCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringLaunchGamePropertyName = "IsDuringLaunchGame";
        private bool _isDuringLaunchGame;
        public bool IsDuringLaunchGame
        {
            get { return this._isDuringLaunchGame; }
        }

        private DelegateCommand<GameItem> _launchGameCommand;

        public System.Windows.Input.ICommand LaunchGameCommand
        {
            get
            {
                if (this._launchGameCommand == null)
                {
                    this._launchGameCommand = new DelegateCommand<GameItem>(this.LaunchGame, this.CanLaunchGame);
                }
                return this._launchGameCommand;
            }
        }

        /// <summary>
        /// async void, so every exception must be caught here; the busy flag stays set across the
        /// awaited launch and is cleared only after the launch task finishes or fails.
        /// </summary>
        private async void LaunchGame(GameItem game)
        {
            try
            {
                SetIsDuringLaunchGame(true);
                // An item whose LaunchEnabled is false falls through with no action and no log
                // entry.
                if (game.LaunchEnabled)
                {
                    // Only items whose Source is the installed-games Game type can be launched;
                    // any other source, such as a deals game, throws and lands in the outer log.
                    Game g = game.Source as Game;
                    if (g != null)
                    {
                        try
                        {
                            // Publishing the launch record has its own try block, so a failure
                            // there is logged and the game still starts.
                            var ev = EventService.GetEvent<GameStartedFromCortexEvent>();
                            GameStartedFromCortexData data = new GameStartedFromCortexData();
                            data.GameName = g.Name;
                            data.TriggerSource = TriggerSources.MyGames;
                            // The null-conditional skips publishing when the event service returns
                            // no event object.
                            ev?.Publish(data);
                        }
                        catch (Exception exp)
                        {
                            LogService.Error("record launch game big data error" + exp.Message + exp.StackTrace);
                        }
                       
                        await this.gameService.LaunchGame(g);
                    }
                    else
                    {
                        throw new Exception("game is null");
                    }
                }
            }
            catch (Exception exp)
            {
                LogService.Error("launchGame failed: " + exp.Message + exp.StackTrace);
            }
            finally
            {
                SetIsDuringLaunchGame(false);
            }
        }

        private bool CanLaunchGame(GameItem game)
        {
            // The game argument is dereferenced for IsRunning, and the button turns off both while
            // any launch is running and while that game reports it is running;
            // OnGameSettingChanged re-queries this when IsRunning changes.
            return this._isDuringLaunchGame == false && !game.IsRunning;
        }

        private void SetIsDuringLaunchGame(bool isDuring)
        {
            this._isDuringLaunchGame = isDuring;
            this.RaiseLaunchGameCanExecuteChanged();
            this.OnPropertyChanged(IsDuringLaunchGamePropertyName);
        }

        /// <summary>
        /// Invaloidate the CanExecute() of the LaunchGame
        /// </summary>
        private void RaiseLaunchGameCanExecuteChanged()
        {
            if (this._launchGameCommand != null)
            {
                this._launchGameCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringAddGamePropertyName = "IsDuringAddGame";
        private bool _isDuringAddGame;
        public bool IsDuringAddGame
        {
            get { return this._isDuringAddGame; }
        }

        private DelegateCommand _addGameCommand;

        public System.Windows.Input.ICommand AddGameCommand
        {
            get
            {
                if (this._addGameCommand == null)
                {
                    this._addGameCommand = new DelegateCommand(this.AddGame, this.CanAddGame);
                }
                return this._addGameCommand;
            }
        }

        private void AddGame()
        {
            try
            {
                SetIsDuringAddGame(true);

                // Result is preset to true, so the failure message appears only when the handler
                // of the request sets it to false.
                var notification = new AddGameNotification();
                notification.Result = true;
                // The callback runs when the request's handler completes the interaction; if
                // nothing handles the request, the callback may never run and no message is shown.
                _showAddGameRequest.Raise(notification, n =>
                {
                    if (!n.Result)
                    {
                        // Title and content come from the language service by key, so the message
                        // follows the current UI language.
                        var tiltle = LanguageService.GetText("showAddGameRequest");
                        var content = LanguageService.GetText("Games_AddGameFailed");
                        MelraZoMessageBox.Show(new Notification()
                        {
                            Title = tiltle,
                            Content = content,
                        });
                    }
                });

            }
            catch (Exception exp)
            {
                LogService.Error("open add game win failed:" + exp.Message + exp.StackTrace);
            }
            finally
            {
                // Cleared in finally, once Raise has returned.
                SetIsDuringAddGame(false);
            }
        }

        private bool CanAddGame()
        {
            // Adding a game needs an initialized service; the scan-started, scan-finished and
            // service-initialized handlers raise CanExecuteChanged so this is re-checked when that
            // state changes.
            return this._isDuringAddGame == false && this.gameService.IsInitialized;
        }

        private void SetIsDuringAddGame(bool isDuring)
        {
            this._isDuringAddGame = isDuring;
            this.RaiseAddGameCanExecuteChanged();
            this.OnPropertyChanged(IsDuringAddGamePropertyName);
        }

        /// <summary>
        /// Invaloidate the CanExecute() of the AddGame
        /// </summary>
        private void RaiseAddGameCanExecuteChanged()
        {
            if (this._addGameCommand != null)
            {
                this._addGameCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringViewDashboardPropertyName = "IsDuringViewDashboard";
        private bool _isDuringViewDashboard;
        public bool IsDuringViewDashboard
        {
            get { return this._isDuringViewDashboard; }
        }

        private DelegateCommand<GameItem> _viewDashboardCommand;

        public System.Windows.Input.ICommand ViewDashboardCommand
        {
            get
            {
                if (this._viewDashboardCommand == null)
                {
                    this._viewDashboardCommand = new DelegateCommand<GameItem>(this.ViewDashboard, this.CanViewDashboard);
                }
                return this._viewDashboardCommand;
            }
        }

        private void ViewDashboard(GameItem e)
        {
            try
            {
                SetIsDuringViewDashboard(true);
                // The item's Source is passed as the Game parameter whether it is an installed
                // game or a deals game; the target page decides how to read it.
                NavigationParameters navPara = new NavigationParameters();
                navPara.Add("Game", e.Source);
                // Installed items (LaunchEnabled true) open the full dashboard; the rest open the
                // uninstalled-game dashboard.
                if (e.LaunchEnabled)
                {
                    NavigationService.Navigate("Games_GameDashboard", navPara);
                }
                else
                {
                    NavigationService.Navigate("Games_UninstalledGameDashboard", navPara);
                }
            }
            catch (Exception exp)
            {
                LogService.Error("Navigate to dashboard error: " + exp.Message + exp.StackTrace);
            }
            finally
            {
                SetIsDuringViewDashboard(false);
            }
        }

        private bool CanViewDashboard(GameItem e)
        {
            // The item is not inspected; only a navigation already in progress disables the
            // command.
            return this._isDuringViewDashboard == false;
        }

        private void SetIsDuringViewDashboard(bool isDuring)
        {
            this._isDuringViewDashboard = isDuring;
            this.RaiseViewDashboardCanExecuteChanged();
            this.OnPropertyChanged(IsDuringViewDashboardPropertyName);
        }

        /// <summary>
        /// Invaloidate the CanExecute() of the ViewDashboard
        /// </summary>
        private void RaiseViewDashboardCanExecuteChanged()
        {
            if (this._viewDashboardCommand != null)
            {
                this._viewDashboardCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringInstallGamePropertyName = "IsDuringInstallGame";
        private bool _isDuringInstallGame;
        public bool IsDuringInstallGame
        {
            get { return this._isDuringInstallGame; }
        }

        private DelegateCommand<GameItem> _installGameCommand;

        public System.Windows.Input.ICommand InstallGameCommand
        {
            get
            {
                if (this._installGameCommand == null)
                {
                    this._installGameCommand = new DelegateCommand<GameItem>(this.InstallGame, this.CanInstallGame);
                }
                return this._installGameCommand;
            }
        }

        private void InstallGame(GameItem e)
        {
            try
            {
                SetIsDuringInstallGame(true);
                // Only items backed by a deals game can be installed this way; other sources, or a
                // deal with an empty SourceUrl, do nothing.
                ZSilverGame game = e.Source as ZSilverGame;
                if (game != null && !string.IsNullOrEmpty(game.BestDeal.SourceUrl))
                {
                    // The deal's SourceUrl is handed to explorer.exe as its argument.
                    Process.Start("explorer.exe", game.BestDeal.SourceUrl);
                }
            }
            catch (Exception exp)
            {
                LogService.Error("InstallGame failed:" + exp.Message + exp.StackTrace);
            }
            finally
            {
                SetIsDuringInstallGame(false);
            }
        }

        private bool CanInstallGame(GameItem e)
        {
            // Deals games with no SourceUrl are never installable; every other item, including
            // non-deals sources that InstallGame will ignore, is enabled while no install runs.
            ZSilverGame game = e.Source as ZSilverGame;
            if (game != null && string.IsNullOrEmpty(game.BestDeal.SourceUrl))
            {
                return false;
            }
            return this._isDuringInstallGame == false;
        }

        private void SetIsDuringInstallGame(bool isDuring)
        {
            this._isDuringInstallGame = isDuring;
            this.RaiseInstallGameCanExecuteChanged();
            this.OnPropertyChanged(IsDuringInstallGamePropertyName);
        }

        /// <summary>
        /// Invaloidate the CanExecute() of the InstallGame
        /// </summary>
        private void RaiseInstallGameCanExecuteChanged()
        {
            if (this._installGameCommand != null)
            {
                this._installGameCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringInstallSteamGamePropertyName = "IsDuringInstallSteamGame";
        private bool _isDuringInstallSteamGame;
        public bool IsDuringInstallSteamGame
        {
            get { return this._isDuringInstallSteamGame; }
        }

        private DelegateCommand<GameItem> _installSteamGameCommand;

        public System.Windows.Input.ICommand InstallSteamGameCommand
        {
            get
            {
                if (this._installSteamGameCommand == null)
                {
                    this._installSteamGameCommand = new DelegateCommand<GameItem>(this.InstallSteamGame, this.CanInstallSteamGame);
                }
                return this._installSteamGameCommand;
            }
        }

        /// <summary>
        /// Tries the installed client's install link first and falls back to opening the deal page;
        /// both steps are skipped unless the item is a deals game whose best deal is on the Steam
        /// platform.
        /// </summary>
        private void InstallSteamGame(GameItem e)
        {
            try
            {
                SetIsDuringInstallSteamGame(true);
                ZSilverGame game = e.Source as ZSilverGame;
                if (game != null && game.BestDeal.Platform == MelraZo.Interfaces.Deals.Modes.GamePlatforms.Steam)
                {
                    // SteamInstalled is detected once in Initialize, so a client installed while
                    // the page is open is not seen until Initialize runs again.
                    if (SteamInstalled)
                    {
                        const string url = "steam://install/{0}";
                        if (!string.IsNullOrEmpty(game.BestDeal.SourceUrl))
                        {
                            // Splitting on '/' turns a URL of scheme, host and two path segments
                            // into six parts, since the double slash yields an empty part:
                            // [scheme, empty, host, first segment, second segment, last segment];
                            // index 4 is then the second path segment, used as the app id.
                            var urlParas = game.BestDeal.SourceUrl.Split('/');

                            // Any SourceUrl with a different number of parts skips the client link
                            // and goes to the browser fallback below.
                            if (urlParas.Length == 6)
                            {
                                var appId = urlParas[4];
                                var steamStore = string.Format(url, appId);

                                try
                                {
                                    // Returning from inside the try still runs the outer finally,
                                    // so the busy flag is cleared on this path as well.
                                    Process.Start(steamStore);
                                    return;
                                }
                                catch (Exception exp)
                                {
                                    // A failed client launch is logged and falls through to the
                                    // browser fallback instead of ending the command.
                                    LogService.Error("Install steam error :" + steamStore + exp.Message + exp.StackTrace);
                                }
                            }

                        }
                    }

                    // Reached when the client is not installed, the URL has another shape or the
                    // client launch failed; with an empty SourceUrl nothing opens.
                    if (!string.IsNullOrEmpty(game.BestDeal.SourceUrl))
                    {
                        Process.Start("explorer.exe", game.BestDeal.SourceUrl);
                    }
                }
            }
            catch (Exception exp)
            {
                LogService.Error("InstallSteamGame failed:" + exp.Message + exp.StackTrace);
            }
            finally
            {
                SetIsDuringInstallSteamGame(false);
            }
        }

        private bool CanInstallSteamGame(GameItem e)
        {
            // The item is not checked here; InstallSteamGame itself ignores items that are not
            // deals games on this platform.
            return this._isDuringInstallSteamGame == false;
        }

        private void SetIsDuringInstallSteamGame(bool isDuring)
        {
            this._isDuringInstallSteamGame = isDuring;
            this.RaiseInstallSteamGameCanExecuteChanged();
            this.OnPropertyChanged(IsDuringInstallSteamGamePropertyName);
        }

        /// <summary>
        /// Invaloidate the CanExecute() of the InstallSteamGame
        /// </summary>
        private void RaiseInstallSteamGameCanExecuteChanged()
        {
            if (this._installSteamGameCommand != null)
            {
                this._installSteamGameCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringViewAllPtPGamesPropertyName = "IsDuringViewAllPtPGames";
        private bool _isDuringViewAllPtPGames;
        public bool IsDuringViewAllPtPGames
        {
            get { return this._isDuringViewAllPtPGames; }
        }

        private DelegateCommand _viewAllPtPGamesCommand;

        public System.Windows.Input.ICommand ViewAllPtPGamesCommand
        {
            get
            {
                if (this._viewAllPtPGamesCommand == null)
                {
                    this._viewAllPtPGamesCommand = new DelegateCommand(this.ViewAllPtPGames, this.CanViewAllPtPGames);
                }
                return this._viewAllPtPGamesCommand;
            }
        }

        private void ViewAllPtPGames()
        {
            try
            {
                SetIsDuringViewAllPtPGames(true);
                // Reads the deals service's in-memory cache and makes no request; a null cache
                // result is logged as a warning.
                var ptpInfo = dealsService.GetPtPInfoMemoryCache();
                if (ptpInfo != null)
                {
                    // Navigation goes ahead only when the cached info has a non-empty
                    // GameWidgetUrl; the general deals page then receives DashboardUrl as its Url
                    // parameter.
                    if (!string.IsNullOrEmpty(ptpInfo.GameWidgetUrl))
                    {
                        NavigationParameters navPara = new NavigationParameters();
                        navPara.Add("Url", ptpInfo.DashboardUrl);
                        NavigationService.Navigate("Deals_GeneralPage", navPara);
                    }
                    else
                    {
                        LogService.Warn("GameWidgetUrl is empty.");
                    }
                }
                else
                {
                    LogService.Warn("GetPtPInfoCache return null.");
                }
            }
            catch (Exception exp)
            {
                // Exceptions from this command are logged as warnings, not errors as in the other
                // commands.
                LogService.Warn(exp.ToString());
            }
            finally
            {
                SetIsDuringViewAllPtPGames(false);
            }
        }

        private bool CanViewAllPtPGames()
        {
            return this._isDuringViewAllPtPGames == false;
        }

        private void SetIsDuringViewAllPtPGames(bool isDuring)
        {
            this._isDuringViewAllPtPGames = isDuring;
            this.RaiseViewAllPtPGamesCanExecuteChanged();
            this.OnPropertyChanged(IsDuringViewAllPtPGamesPropertyName);
        }

        /// <summary>
        /// Invaloidate the CanExecute() of the ViewAllPtPGames
        /// </summary>
        private void RaiseViewAllPtPGamesCanExecuteChanged()
        {
            if (this._viewAllPtPGamesCommand != null)
            {
                this._viewAllPtPGamesCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        /// <summary>
        /// Unsubscribes every handler this class subscribes, including both handlers for
        /// GameServiceInitializedEvent, whichever path added them. Only Games is cleared here.
        /// </summary>
        public override void Release()
        {
            _games?.Clear();
            UnsubscribeGameServiceInitializedEvent();
            UnSubscribeGameFoundEvent();
            UnSubscribeGameHidedEvent();
            UnSubscribeGameDeletedEvent();
            UnSubscribeGameScanFinishedEvent();
            UnSubscribeGameScanStartedEvent();
            UnSubscribeGameSettingChangedEvent();
            UnSubscribeGamesServiceInitializedEvent();
        }

        public override void Initialize()
        {
            // If the service is not yet initialized, the page only subscribes and returns;
            // OnGameServiceInitialized then calls Initialize again, which takes the other branch.
            if (!gameService.IsInitialized)
            {
                SubscribeGameServiceInitializedEvent();
            }
            else
            {
                // Each full Initialize replaces both collections with new empty ones, so bindings
                // must follow the property change instead of holding the old instances.
                Games = new ObservableCollection<GameItem>();
                InstalledGames = new ObservableCollection<GameItem>();
                if (gameService != null)
                {
                    SubscribeGameFoundEvent();
                    SubscribeGameHidedEvent();
                    SubscribeGameDeletedEvent();
                    SubscribeGameScanFinishedEvent();
                    SubscribeGameScanStartedEvent();
                    SubscribeGameSettingChangedEvent();
                    // Detection of the installed client happens here once per Initialize and feeds
                    // InstallSteamGame.
                    SteamInstalled = PCInfoHelper.SteamInstalled();

                    // async void and not awaited: Initialize returns while games are still being
                    // loaded or a scan is being started.
                    GetGameList();
                }

                // The service has just been found initialized, so the rescan button is re-checked
                // once the view is set up.
                RaiseReScanCanExecuteChanged();
            }
        }

        /// <summary>
        /// Raises change notices for both collections without replacing them, so bindings re-read
        /// their sources.
        /// </summary>
        public void RaiseGameSourceChanged()
        {
            this.OnPropertyChanged(InstalledGamesPropertyName);
            this.OnPropertyChanged("Games");
        }

        /// <summary>
        /// Filter predicate for the game views: any object that is not a GameItem, and any
        /// GameFilter value without a case here, yields false. For PlayedThisWeek an item passes
        /// only if it is installed, played within the last 7 days and has more than 10 seconds of
        /// total play; for example, a game played two days ago for 8 seconds in total is rejected.
        /// </summary>
        public bool SortFilter(object e)
        {
            bool res = false;
            GameItem item = e as GameItem;
            if (item != null)
            {
                switch (this.GameFilter)
                {
                    case GameFilters.AllGames:
                        res = true;
                        break;
                    case GameFilters.PtPGames:
                        // The PtP filter passes exactly the items that show the label, installed
                        // or not.
                        res = item.ShowZsilverLabel;
                        break;
                    case GameFilters.InstalledGames:
                        if (item.LaunchEnabled)
                        {
                            res = true;
                        }
                        break;
                    case GameFilters.PlayedThisWeek:
                        if (item.LaunchEnabled)
                        {
                            // Played within the last 7 days; fractional days count, so 7 days and
                            // 23 hours ago does not pass.
                            if ((DateTime.Now - item.LastPlayedTime).TotalDays <= 7)
                            {
                                // Strictly more than 10 seconds, so a total of exactly 10 seconds
                                // does not count as played.
                                if (item.TotalPlayedTime.TotalSeconds > 10)
                                {
                                    res = true;
                                }
                                
                            }
                        }
                        break;
                }
            }
            return res;
        }

        /// <summary>
        /// 获取 games 显示方式
        /// </summary>
        /// <returns></returns>
        public bool GetGamesShowMode()
        {
            try
            {
                string data;
                // The read result is ignored; a missing file leaves data null or empty, which
                // falls into the default below.
                StorageService.TryGetFile(StorageFolders.ConfigFolder, "GameViewMode.xml", out data);
                if (string.IsNullOrEmpty(data))
                {
                    // With no saved preference the method returns true, the same as for a saved
                    // "0".
                    return true;
                }
                // The content is compared as plain text despite the .xml name: exactly "0" gives
                // true and any other text, including "0" with whitespace around it, gives false.
                return data.Equals("0");
            }
            catch(Exception exp)
            {
                LogService.Error("GetGamesShowMode failed:" + exp.Message + exp.StackTrace);
            }
            // A read failure also yields true, so callers always get the default mode when storage
            // is unavailable.
            return true;
        }

        public void SetGamesShowMode(string mode)
        {
            // The mode string is stored as given with no check; GetGamesShowMode later treats only
            // "0" as true. The save result is ignored.
            StorageService.TrySaveFile(StorageFolders.ConfigFolder, "GameViewMode.xml", mode);
        }

        public void SetSortFilter(int sortIndex)
        {
            // Does nothing until isInit is set and AllGamesCVS exists; InstalledGamesCVS is used
            // once AllGamesCVS is found non-null.
            if (AllGamesCVS != null && isInit)
            {
                // Both views are cleared first, so repeated calls replace the sort keys instead of
                // stacking duplicates.
                AllGamesCVS.SortDescriptions.Clear();
                InstalledGamesCVS.SortDescriptions.Clear();
                if (sortIndex == 0)
                {
                    // Keys apply in order: favorites first, then most recently played, then name A
                    // to Z; the all-games view also puts installed items (LaunchEnabled true)
                    // before the rest ahead of the name.
                    InstalledGamesCVS.SortDescriptions.Add(new SortDescription("IsFavorited", ListSortDirection.Descending));
                    InstalledGamesCVS.SortDescriptions.Add(new SortDescription("LastPlayedTime", ListSortDirection.Descending));
                    InstalledGamesCVS.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("IsFavorited", ListSortDirection.Descending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("LastPlayedTime", ListSortDirection.Descending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("LaunchEnabled", ListSortDirection.Descending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }
                else if(sortIndex == 1)
                {
                    InstalledGamesCVS.SortDescriptions.Add(new SortDescription("IsFavorited", ListSortDirection.Descending));
                    InstalledGamesCVS.SortDescriptions.Add(new SortDescription("LastPlayedTime", ListSortDirection.Descending));
                    InstalledGamesCVS.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("IsFavorited", ListSortDirection.Descending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("LastPlayedTime", ListSortDirection.Descending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("LaunchEnabled", ListSortDirection.Descending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }
                else
                {
                    InstalledGamesCVS.SortDescriptions.Add(new SortDescription("IsFavorited", ListSortDirection.Descending));
                    InstalledGamesCVS.SortDescriptions.Add(new SortDescription("LastPlayedTime", ListSortDirection.Descending));
                    InstalledGamesCVS.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("IsFavorited", ListSortDirection.Descending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("LastPlayedTime", ListSortDirection.Descending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("LaunchEnabled", ListSortDirection.Descending));
                    AllGamesCVS.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                }
            }
        }

        /// <summary>
        /// async void and called without await, so failures stay inside this method's catch. It
        /// empties both lists and rebuilds them from the service, or starts a scan when the service
        /// has no games stored.
        /// </summary>
        private async void GetGameList()
        {
            // Clearing both lists first means a reload never keeps items the service no longer
            // returns; the clears do not take syncObject.
            this.Games.Clear();
            InstalledGames.Clear();

            try
            {
                if (gameService != null && gameService.IsInitialized)
                {

                    // The service's current list; null and empty both count as having nothing
                    // stored.
                    IEnumerable<Game> games = gameService.GetGames();


                    if (games != null && games.Any())
                    {
                        LogService.Info("MyGamesViewModel: Add Game by GetGameList in");
                        foreach (Game game in games)
                        {
                            // Calls the AddGame overload that takes a Game, not the parameterless
                            // command handler; each call merges duplicates and adds on the UI
                            // dispatcher.
                            AddGame(game);
                        }
                        LogService.Info("MyGamesViewModel: Add Game by GetGameList out");
                        // Set only when stored games were found; the scan path leaves it to
                        // OnGameScanFinished.
                        isInit = true;
                        LogService.Info("Get games success, not need scan.");
                    }
                    else
                    {
                        LogService.Info("Get games failed, start scan.");
                        // Set before the scan starts, so the rescan button is disabled at once
                        // instead of waiting for the scan-started event.
                        IsScanning = true;
                        // Tells the service whether the installed-application count changed since
                        // the last recorded run; ReScan passes true unconditionally instead.
                        bool isNeedCHeckAft = CheckIsNeedScan();
                        await gameService.StartScanGamesAsync(isNeedCHeckAft);
                    }
                }
                else
                {
                    // Reached when the service is missing or not initialized; the handler reloads
                    // later, and the subscribe helper skips the call if the handler is already
                    // registered.
                    SubscribeGamesServiceInitializedEvent();
                }
               
            }
            catch (Exception exp)
            {
                LogService.Error("GetGameList Failed: " + exp.Message + exp.StackTrace);
            }
        }

        /// <summary>
        /// Compares the stored count of installed applications with the current count and saves the
        /// new count whenever they differ. For example, a stored "120" with 121 installed saves
        /// "121" and returns true; a stored "121" with 121 installed writes nothing and returns
        /// false. With no stored value, the count is saved and the result is true.
        /// </summary>
        private bool CheckIsNeedScan()
        {
            string data;
            StorageService.TryGetFile(StorageFolders.CacheFolder, "AppCount.xml", out data);
            int appcount = UtilityHelper.GetInstalledApplicationCount();
            if (string.IsNullOrEmpty(data))
            {
                StorageService.TrySaveFile(StorageFolders.CacheFolder, "AppCount.xml", appcount.ToString());
                return true;
            }

            // The comparison is on the saved text, so any stored value that is not exactly the
            // decimal count, such as one with whitespace, also counts as changed.
            if (!data.Equals(appcount.ToString()))
            {
                StorageService.TrySaveFile(StorageFolders.CacheFolder, "AppCount.xml", appcount.ToString());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Linear search of Games under syncObject for the item whose installed-game Source has the
        /// same ID; items backed by deals games are skipped, and null is returned when nothing
        /// matches.
        /// </summary>
        private GameItem GetGameItem(Game game)
        {
            GameItem res = null;

            lock (syncObject)
            {
                foreach (var item in Games)
                {
                    Game temp = item.Source as Game;
                    if (temp != null)
                    {
                        if (temp.ID == game.ID)
                        {
                            res = item;
                            break;
                        }
                    }
                }
            }

            return res;

        }

        /// <summary>
        /// Same search as the Game overload, matching by ID only against items whose Source is a
        /// deals game.
        /// </summary>
        private GameItem GetGameItem(ZSilverGame game)
        {
            GameItem res = null;

            lock (syncObject)
            {
                foreach (var item in Games)
                {
                    ZSilverGame temp = item.Source as ZSilverGame;
                    if (temp != null)
                    {
                        if (temp.ID == game.ID)
                        {
                            res = item;
                            break;
                        }
                    }
                }
            }

            return res;

        }
        /// <summary>
        /// Adds an installed game, or merges it into an existing item that has the same ID or the
        /// same LaunchPath; LaunchPath uses string.Equals, so the match is ordinal and
        /// case-sensitive. For example, a rescanned entry with a new ID but an unchanged launch
        /// path updates the old item instead of adding a second one.
        /// </summary>
        private void AddGame(Game game)
        {
            lock (syncObject)
            {
                foreach (var installedgame in Games)
                {
                    if (installedgame.Source is Game)
                    {
                        if (((Game)installedgame.Source).ID == game.ID
                            || ((Game)installedgame.Source).LaunchPath.Equals(game.LaunchPath)
                            )
                        {
                            // The merge is queued with BeginInvoke and runs later on the UI
                            // thread, after this method has returned and released the lock.
                            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                installedgame.ChangeSetting(game);
                            }));
                            return;
                        }
                    }
                }

                // A new item goes into both lists at once, since every game reaching this method
                // is treated as installed.
                GameItem item = new GameItem(game);

                // Invoke waits until the UI thread has added the item; when called on the UI
                // thread it runs directly.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.Games.Add(item);
                    this.InstalledGames.Add(item);
                }));

            }
        }

        private string GetValidGameName(string gameName)
        {
            // Removes the listed punctuation and spaces and lower-cases the rest with the current
            // culture; for example, "Foo: Bar (2)" becomes "foobar2".
            return gameName.Replace(":", "").Replace(" ", "").Replace("(", "").Replace(")", "").Replace("-", "").Replace("_", "").Replace("+", "").Replace("=", "").Replace(@"\", "").Replace("|", "").ToLower();
        }

        private void AddGameByPlayedThisWeek(IList<GameItem> target, GameItem game)
        {
            // Games last played more than 7 days ago are left out entirely, not inserted at the
            // end.
            if ((DateTime.Now - game.LastPlayedTime).TotalDays <= 7)
            {
                int index = 0;
                foreach (var temp in target)
                {
                    // Inserts before the first entry played later than the new game, keeping the
                    // list in ascending LastPlayedTime order; equal times go after the existing
                    // entries. For example, with entries played Monday and Wednesday, a game
                    // played Tuesday gets index 1.
                    if (temp.LastPlayedTime.CompareTo(game.LastPlayedTime) > 0)
                    {
                        break;
                    }
                    else
                    {
                        index++;
                    }
                }

                target.Insert(index, game);
            }
        }

        /// <summary>
        /// Ordered insert by Name using string.CompareTo, which is culture-sensitive; equal names
        /// go after existing ones. For example, with "Alpha" and "Delta" in the list, "Beta" is
        /// inserted at index 1.
        /// </summary>
        private void AddGameByName(IList<GameItem> target, GameItem game)
        {
            int index = 0;
            foreach (var temp in target)
            {
                if (temp.Name.CompareTo(game.Name) > 0)
                {
                    break;
                }
                else
                {
                    index++;
                }
            }

            target.Insert(index, game);
        }

        #region EventSubscribe

        /// <summary>
        /// Used only while Initialize waits for the service. No thread option is given, so Prism
        /// calls the handler on the publisher's thread, unlike the other subscriptions here.
        /// </summary>
        private void SubscribeGameServiceInitializedEvent()
        {
            var ev = EventService.GetEvent<GameServiceInitializedEvent>();
            ev.Subscribe(OnGameServiceInitialized);
        }

        private void UnsubscribeGameServiceInitializedEvent()
        {
            var ev = EventService.GetEvent<GameServiceInitializedEvent>();
            ev.Unsubscribe(OnGameServiceInitialized);
        }

        private void OnGameServiceInitialized(object e)
        {
            // Removing itself before calling Initialize means the next initialized event does not
            // run Initialize a second time.
            UnsubscribeGameServiceInitializedEvent();
            Initialize();
        }

        private void SubscribeGameFoundEvent()
        {
            var ev = EventService.GetEvent<GameFoundEvent>();
            // Delivered on the UI thread, so the additions that AddGame marshals through the
            // dispatcher run directly.
            ev.Subscribe(OnGameFound, ThreadOption.UIThread);
        }

        private void UnSubscribeGameFoundEvent()
        {
            var ev = EventService.GetEvent<GameFoundEvent>();
            ev.Unsubscribe(OnGameFound);
        }

        private void OnGameFound(Game e)
        {
            LogService.Info("MyGamesViewModel: Add Game by OnGameFound");
            // Goes through the same merge-by-ID-or-path logic as the initial load, so a rescan
            // that finds known games updates them instead of duplicating them.
            AddGame(e);
        }

        private void SubscribeGameScanStartedEvent()
        {
            var ev = EventService.GetEvent<GameScanStartedEvent>();
            ev.Subscribe(OnGameScanStarted, ThreadOption.UIThread);
        }

        private void UnSubscribeGameScanStartedEvent()
        {
            var ev = EventService.GetEvent<GameScanStartedEvent>();
            ev.Unsubscribe(OnGameScanStarted);
        }

        private void OnGameScanStarted(object e)
        {
            // Re-checks the add-game command as the scan begins; CanAddGame reads the service's
            // initialized state.
            this.RaiseAddGameCanExecuteChanged();
            // Also set here so that scans started elsewhere disable rescan on this page.
            this.IsScanning = true;
        }

        private void SubscribeGameScanFinishedEvent()
        {
            var ev = EventService.GetEvent<GameScanFinishedEvent>();
            ev.Subscribe(OnGameScanFinished, ThreadOption.UIThread);
        }

        private void UnSubscribeGameScanFinishedEvent()
        {
            var ev = EventService.GetEvent<GameScanFinishedEvent>();
            ev.Unsubscribe(OnGameScanFinished);
        }

        /// <summary>
        /// Although the event arrives on the UI thread, the body runs through Task.Run, and the
        /// view work is sent back to the dispatcher with BeginInvoke; errors are logged inside the
        /// task.
        /// </summary>
        private async void OnGameScanFinished(object e)
        {
            await Task.Run(() =>
            {
                try
                {
                    LogService.Info("MyGamesViewModel: OnGameScanFinished");
                    // The only place IsScanning returns to false, which makes rescan available
                    // again.
                    this.IsScanning = false;
                    this.RaiseReScanCanExecuteChanged();
                    this.RaiseAddGameCanExecuteChanged();

                    // HasGames follows Games after every scan, so a scan that finds nothing
                    // switches the page to its empty state.
                    if (this.Games != null && this.Games.Count > 0)
                    {
                        this.HasGames = true;
                    }
                    else
                    {
                        this.HasGames = false;
                    }

                    // The first scan that leaves installed games sets isInit, applies the default
                    // sort and hooks the filter; later scans skip this block.
                    if (this.InstalledGames != null && this.InstalledGames.Count > 0 && isInit == false)
                    {
                        isInit = true;
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            SetSortFilter(0);
                            // Detaching and re-attaching the filter handler makes the view run
                            // filtering again, and the removal first keeps the handler attached
                            // only once.
                            InstalledGamesCVS.Filter -= InstalledGamesCVS_Filter;
                            InstalledGamesCVS.Filter += InstalledGamesCVS_Filter;
                        }));
                    }
                }
                catch (Exception exp)
                {
                    LogService.Error("OnGameScanFinished error" + exp.Message+exp.StackTrace);
                }
            });
        }

        private void SubscribeGameHidedEvent()
        {
            var ev = EventService.GetEvent<GameHidedEvent>();
            ev.Subscribe(OnGameHided, ThreadOption.UIThread);
        }

        private void UnSubscribeGameHidedEvent()
        {
            var ev = EventService.GetEvent<GameHidedEvent>();
            ev.Unsubscribe(OnGameHided);
        }

        /// <summary>
        /// Removes a hidden game from both lists; unlike deletion, HasGames is not updated here.
        /// </summary>
        private void OnGameHided(Game e)
        {
            GameItem item = GetGameItem(e);
            if (item != null)
            {
                lock (syncObject)
                {
                    this.Games.Remove(item);
                    this.InstalledGames.Remove(item);
                }
            }
        }

        private void SubscribeGameDeletedEvent()
        {
            var ev = EventService.GetEvent<GameDeletedEvent>();
            ev.Subscribe(OnGameDeleted, ThreadOption.UIThread);
        }

        private void UnSubscribeGameDeletedEvent()
        {
            var ev = EventService.GetEvent<GameDeletedEvent>();
            ev.Unsubscribe(OnGameDeleted);
        }

        /// <summary>
        /// Removes a deleted game from both lists and switches to the empty state when Games
        /// becomes empty.
        /// </summary>
        private void OnGameDeleted(Game e)
        {
            GameItem item = GetGameItem(e);
            if (item != null)
            {
                lock (syncObject)
                {
                    this.Games.Remove(item);

                    if (this.Games.Count == 0)
                    {
                        this.HasGames = false;
                    }
                    this.InstalledGames.Remove(item);
                }
            }
        }

        private void SubscribeGameSettingChangedEvent()
        {
            var ev = EventService.GetEvent<GameSettingChangedEvent>();
            ev.Subscribe(OnGameSettingChanged, ThreadOption.UIThread);
        }

        private void UnSubscribeGameSettingChangedEvent()
        {
            var ev = EventService.GetEvent<GameSettingChangedEvent>();
            ev.Unsubscribe(OnGameSettingChanged);
        }

        /// <summary>
        /// Finds the item by ID and applies the changed setting on the UI dispatcher, then does
        /// extra work depending on which property changed; settings for games not in the list are
        /// ignored.
        /// </summary>
        private void OnGameSettingChanged(GameSettingChangedEventArgs e)
        {
            GameItem item = GetGameItem(e.Game);
            if (item != null)
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    item.ChangeSetting(e.Game);
                    // A game that starts or ends turns its Play button off or on again.
                    if (e.PropertyName.Equals(Game.IsRunningPropertyName))
                    {
                        RaiseLaunchGameCanExecuteChanged();
                    }
                    if (e.PropertyName.Equals(Game.CoverPropertyName))
                    {
                        // Cover changes also push the new image to the item directly.
                        item.UpdateCover(e.Game.Cover);
                    }
                    // These properties feed the sort keys and the filter, so both views are made
                    // to re-evaluate by re-attaching the filter handler.
                    if (e.PropertyName.Equals(Game.IsFavoritedPropertyName)
                        || e.PropertyName.Equals(Game.LastPlayedTimePropertyName)
                        || e.PropertyName.Equals(Game.TotalPlayedTimePropertyName)
                        || e.PropertyName.Equals(Game.NickNamePropertyName))
                    {

                        if (InstalledGamesCVS != null)
                        {
                            InstalledGamesCVS.Filter -= InstalledGamesCVS_Filter;
                            InstalledGamesCVS.Filter += InstalledGamesCVS_Filter;
                        }
                        if (AllGamesCVS != null)
                        {
                            // The all-games view is refreshed with the same handler as the
                            // installed view.
                            AllGamesCVS.Filter -= InstalledGamesCVS_Filter;
                            AllGamesCVS.Filter += InstalledGamesCVS_Filter;
                        }
                    }
                }));

            }
        }

        /// <summary>
        /// Leaves FilterEventArgs.Accepted as it is, so attaching it hides no item; it is attached
        /// and re-attached so that the views re-run filtering and sorting.
        /// </summary>
        private void InstalledGamesCVS_Filter(object sender, FilterEventArgs e)
        {

        }

        private void SubscribeGamesServiceInitializedEvent()
        {
            var ev = EventService.GetEvent<GameServiceInitializedEvent>();
            // The Contains check keeps repeated GetGameList calls from registering this handler
            // more than once.
            if (ev.Contains(OnGamesServiceInitialized) == false)
            {
                ev.Subscribe(OnGamesServiceInitialized, ThreadOption.UIThread);
            }
        }

        private void UnSubscribeGamesServiceInitializedEvent()
        {
            var ev = EventService.GetEvent<GameServiceInitializedEvent>();
            // Unsubscribes only when registered; Release calls this whether or not GetGameList
            // ever subscribed.
            if (ev.Contains(OnGamesServiceInitialized))
            {
                ev.Unsubscribe(OnGamesServiceInitialized);
            }
        }

        /// <summary>
        /// Registered by GetGameList and left in place until Release, so every later initialized
        /// event re-checks the add and rescan commands.
        /// </summary>
        private void OnGamesServiceInitialized(object e)
        {
            this.RaiseAddGameCanExecuteChanged();
            this.RaiseReScanCanExecuteChanged();
            // Reloads only when InstalledGames is empty, so a later initialized event does not
            // clear and rebuild a list that already has games.
            if (this.InstalledGames.Count == 0)
            {
                GetGameList();
            }
        }
        #endregion
    }
}
