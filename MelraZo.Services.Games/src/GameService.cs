/*
 * Keeps an in-memory cache of the current user's games, built from the game manager client's local
 * and user lists, and turns client, monitor and deals notifications into application events. A
 * lazily created client feeds each signature through AddGameToCacheList, which builds the Game,
 * picks its cover, applies paid-game labels and announces it. The list-updated handlers diff fresh
 * lists against the cached signatures in CompareWithOldList. Games and signatures live in two
 * lists paired by entry GUID, each under its own lock. Setting changes go to the client first, are
 * mirrored into the cached game, and are then published as clones.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Ixtelin.Common.Storage;
using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon;
using Ixtelin.GameScannerCommon.Common;
using MelraZo.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Booster;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Interfaces.Deals;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Interfaces.Games;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Interfaces.Gamecaster.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Game = MelraZo.Interfaces.Games.Models.Game;
using GameCover = MelraZo.Interfaces.Games.Models.GameCover;
using GamePlatforms = MelraZo.Interfaces.Games.Models.GamePlatforms;

namespace MelraZo.Services.Games
{
    /// <summary>
    /// Exported to MEF as one shared IGamesService, so every importer works against the same
    /// instance and therefore the same caches, the same manager client and the same game monitor.
    /// </summary>
    [Export(typeof(IGamesService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GameService : IGamesService
    {
        /// <summary>
        /// Taken only around the one-time creation of the manager client; the game cache, the
        /// signature cache, the FPS backgrounds and the paid-game list each have their own lock
        /// object.
        /// </summary>
        private object gameManagerInitSyncObj = new object();
        /// <summary>
        /// Backing field for GameManager, null until the property first succeeds. Dispose and the
        /// path-based GetDefaultBackground read this field directly instead of the property, so
        /// they work only with a client that an earlier call already created.
        /// </summary>
        private IGameManagerClient gameManager;
        /// <summary>
        /// The property either returns a client or throws, so the null checks that callers make on
        /// it only guard against a case the property itself never returns. Every member that talks
        /// to the manager goes through it, which means the first such call from any thread creates
        /// and wires the client.
        /// </summary>
        public IGameManagerClient GameManager
        {
            get
            {
                // The client is created lazily, with a double check around the lock, because it
                // needs the logged-in user's ID; with no user this throws every time until someone
                // logs in.
                if (this.gameManager == null)
                {
                    lock (this.gameManagerInitSyncObj)
                    {
                        if (this.gameManager == null)
                        {
                            // The logged-in user's ID is needed twice below: once to create the
                            // client and once more by SetUniqueUserID to register the user with
                            // it.
                            var user = this.accountService.GetCurrentUser();
                            if (user == null)
                            {
                                throw new Exception("user does not log in");
                            }

                            GameManagerClientFactory gameManagerClientFactory = new GameManagerClientFactory();
                            try
                            {
                                // Create game manager client.
                                this.gameManager = gameManagerClientFactory.CreateGameManagerClient(AppName.NAME_2, user.ID, true);

                                // Add callback function pointers into corresponding events.
                                this.gameManager.GameFoundEvent += this.GameManager_GameFoundEvent;
                                this.gameManager.GameManagerServiceStartedEvent += this.GameManager_GameManagerServiceStartedEvent;
                                this.gameManager.GameManagerServiceStatusPollingEvent += this.GameManager_GameManagerServiceStatusPollingEvent;
                                this.gameManager.GameManagerServiceStoppedEvent += this.GameManager_GameManagerServiceStoppedEvent;
                                this.gameManager.GameScanFinishedEventEx += this.GameManager_GameScanFinishedEventEx;
                                this.gameManager.LeagueOfLegendsLauncherStartedEvent += this.GameManager_LeagueOfLegendsLauncherStartedEvent;
                                this.gameManager.LeagueOfLegendsLauncherStoppedEvent += this.GameManager_LeagueOfLegendsLauncherStoppedEvent;
                                this.gameManager.LocalGameListXmlUpdatedEvent += this.GameManager_LocalGameListXmlUpdatedEvent;
                                this.gameManager.UserGameListXmlUpdatedEvent += this.GameManager_UserGameListXmlUpdatedEvent;
                                this.gameManager.UserGameSignatureUpdatedEvent += this.GameManager_UserGameSignatureUpdatedEvent;
                                this.gameManager.LocalGameSignatureUpdatedEvent += this.GameManager_LocalGameSignatureUpdatedEvent;
                                this.gameManager.NotifyExtendedGameInfoDownloadStatusEvent += this.GameManager_NotifyExtendedGameInfoDownloadStatusEvent;
                                // Start and stop reported by the manager become the FromGMS
                                // events. The monitor's own start and end callbacks, attached in
                                // InitGameMonitorService, are what change IsRunning and drive auto
                                // boost, so both paths run side by side.
                                this.gameManager.GameStartedEvent += this.GameManager_GameStartedEvent;
                                this.gameManager.GameStoppedEvent += this.GameManager_GameStoppedEvent;
                                // SetUniqueUserID reads GameManager again; the field is already
                                // set at this point, so the lock is not taken a second time.
                                this.SetUniqueUserID(user.ID);

                                if (!Directory.Exists(CommonPaths.CustomGameCoverDirectory))
                                {
                                    Directory.CreateDirectory(CommonPaths.CustomGameCoverDirectory);
                                }

                                // Both cover directories are created here, once per client
                                // creation, so later cover saves and downloads can write into them
                                // without checking first.
                                if (!Directory.Exists(CommonPaths.DefaultGameCoverDirectory))
                                {
                                    Directory.CreateDirectory(CommonPaths.DefaultGameCoverDirectory);
                                }
                            }
                            catch (Exception ex)
                            {
                                string errorMessage = "Failed to init gameManagerClent";
                                LogService.Error(errorMessage + ex.Message + ex.StackTrace);
                                // Any failure is wrapped and rethrown, but gameManager may already
                                // be set by then, so later calls return that client without
                                // redoing this setup.
                                throw new Exception(errorMessage, ex);
                            }
                        }
                    }                    
                }

                return this.gameManager;
            }
        }

        /// <summary>
        /// Guards the games list. Each method takes it only for short lookups, adds, removals or
        /// copies, and no method here takes a second lock while it holds this one, so the locks
        /// cannot deadlock against each other.
        /// </summary>
        private object gamesInitSyncObj = new object();

        /// <summary>
        /// Set by SetUniqueUserID when the client is created; the user-list handler compares each
        /// incoming user ID with it and ignores lists that belong to other users.
        /// </summary>
        private string currentUserUniqueId;

        /// <summary>
        /// Guards gameSignatures. A signature and its game are paired only by entry GUID, and the
        /// two lists are changed under separate locks, one after the other.
        /// </summary>
        private object gameSignatureInitSyncObj = new object();

        /// <summary>
        /// Signatures behind the cached games, added by AddGameToCacheList just before the game
        /// itself. GetGameInfo builds the manager-side GameInfo from these, so a game whose
        /// signature is missing here cannot be changed through the manager.
        /// </summary>
        private List<GameSignature> gameSignatures;

        /// <summary>
        /// Every cached game, hidden ones included. GetGames filters the hidden ones out, while the
        /// lookups by GUID, ID and name still find them, so a hidden game can still be launched or
        /// changed.
        /// </summary>
        private List<MelraZo.Interfaces.Games.Models.Game> games;

        /// <summary>
        /// True from a forced StartScanGamesAsync until GameManager_GameScanFinishedEventEx. While
        /// set, the service-started handler does not reload the list, and GetGames repeats the
        /// scan-started event.
        /// </summary>
        private bool isScanning;

        /// <summary>
        /// Created in InitGameMonitorService and disposed in Dispose. It is handed the visible game
        /// list after adds, hides, deletions and scans, and reports game start by process id and
        /// game end or saved data by GUID string.
        /// </summary>
        private GameMonitorService gameMonitorService;

        private IAccountService accountService;

        /// <summary>
        /// Created in the constructor over a LimitedConcurrencyLevelTaskScheduler with a limit of
        /// one. GenerateGame, StartDownloadDefaultCoverFromMaxine and SetExtendedInfo queue their
        /// extended-info fetches, deals lookups and cover downloads on it.
        /// </summary>
        private TaskFactory coverDownloadTaskFactory;

        private bool isInitialized;
        /// <summary>
        /// Set once at the end of the constructor and never cleared, so it only tells that
        /// construction got past monitor setup and the initialized event.
        /// </summary>
        public bool IsInitialized
        {
            get { return this.isInitialized; }
        }

        /// <summary>
        /// Counts new games cached while needToInitMonitor is set; at 5 it pushes a partial list to
        /// the monitor and starts again from 0.
        /// </summary>
        private int initMoniterTmpCount;

        /// <summary>
        /// Set when a list load begins with an empty cache. AddGameToCacheList then refreshes the
        /// monitor every few games, and StartScanGamesAsync clears it after its own full refresh.
        /// </summary>
        private bool needToInitMonitor;

        //GameCaster
        private IGameCaster _gameCasterSerivce;
        //Booster
        IBoostService boostService;

        // fps
        private object fpsSyncObj = new object();
        // fps end

        //zsliver paid deals
        private object paidGameSyncObj = new object();
        /// <summary>
        /// Latest paid-game list from the deals service, swapped as a whole under paidGameSyncObj.
        /// Null means no list has been fetched yet, which AddGameToCacheList checks so it can fetch
        /// one lazily for the first new game.
        /// </summary>
        private List<PtPGameInfo> paidGames;

        /// <summary>
        /// MEF supplies the account service as required and the other three imports as optional, so
        /// dealsService, gamecaster and boostService may each be null and are null-checked wherever
        /// they are used.
        /// </summary>
        [ImportingConstructor]
        public GameService(
            IAccountService accountService,
            [Import(AllowDefault = true)]IDealsService dealsService,
            [Import(AllowDefault = true)]IGameCaster gamecaster,
            [Import(AllowDefault = true)]IBoostService boostService
            )
        {
            _gameCasterSerivce = gamecaster;
            // The game caster gets this service from inside the constructor, before the caches are
            // created, so it must not read games during InitGamesService.
            _gameCasterSerivce?.InitGamesService(this);
            this.accountService = accountService;
            this.dealsService = dealsService;
            this.boostService = boostService;

            // Both lists are created here once and afterwards only cleared and refilled, never
            // reassigned, so code that copies or locks them always works on these same instances.
            this.gameSignatures = new List<GameSignature>();
            this.games = new List<Game>();
            // Cover and extended-info downloads all go through this one-thread scheduler, so they
            // run one after another.
            this.coverDownloadTaskFactory = new TaskFactory(new LimitedConcurrencyLevelTaskScheduler(1));

            // The monitor is created before isInitialized is set. If its Init fails, construction
            // still finishes, but the service then has no start, end or saved-data callbacks.
            this.InitGameMonitorService();

            this.isInitialized = true;
            // The initialized event is published from the constructor, so subscribers must not
            // depend on the game list yet; it stays empty until a scan.
            this.RaiseGameServiceInitializedEvent();

            // This subscription lasts for the life of the service; Dispose is the only place that
            // removes it.
            this.SubscribeDealsPaidGameLabelsChangedEvent();
        }

        /// <summary>
        /// Runs the whole add on a pool thread: AddGame registers or finds the entry, the cover
        /// picked by the caller is applied, and the monitor list is refreshed last. customCover is
        /// read only on the CustomCover branch, so other cover types may pass null. When AddGame
        /// throws, the add-failed event goes out and the monitor refresh is skipped.
        /// </summary>
        public async Task AddGameAsync(Game game, BitmapSource customCover)
        {
            Game addedGame = null;

            await Task.Run(async () =>
            {
                try
                {
                    // AddGame may hand back a game that was already cached; the game-added event
                    // and the cover step below then apply to that existing game in the same way as
                    // to a new one.
                    addedGame = this.AddGame(game);
                }
                catch (Exception ex)
                {
                    this.RaiseGameAddFailedEvent(game, ex.Message);
                    // Rethrowing with throw ex resets the stack trace, and the add-failed event
                    // has already been raised before the task faults.
                    throw ex;
                }               
             
                // The cover step and the game-added event need both a cached game and a cover; a
                // customized cover is saved to disk, while an Icon cover only has its icon
                // background stored.
                if (addedGame != (Game) null && game.Cover != null)
                {
                    #region big data record
                    try
                    {
                        // Unlike the Raise helpers, which publish clones, this publishes the
                        // cached instance returned by AddGame itself.
                        var gameAdded = EventService.GetEvent<GameAddedEvent>();
                        gameAdded?.Publish(addedGame);
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("big data record game added failed" + ex.Message + ex.StackTrace);
                    }
                    #endregion

                    try
                    {
                        if (game.Cover.CoverType == GameCoverTypes.CustomCover)
                        {
                            // Bitmaps and brushes are frozen because they were made on the UI
                            // thread and are used here on a worker thread.
                            customCover.Freeze();
                            // The file name comes from addedGame's GUID, so the cover is stored
                            // under the entry the manager assigned, not anything taken from the
                            // caller's game object.
                            await this.ModifyGameCustomCover(addedGame, customCover);
                        }
                        else if(game.Cover.CoverType == GameCoverTypes.Icon)
                        {
                            game.Cover.IconBackground.Freeze();
                            await this.ModifyGameIconBackground(addedGame, game.Cover.IconBackground);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error($"gameName:{game.Name}  " + "add game cover failed: " + ex.Message + ex.StackTrace);
                    }
                }

                // The monitor refresh runs on another pool thread but is awaited, so AddGameAsync
                // completes only after the monitor holds the updated list and the game caster has
                // been re-initialized.
                await Task.Run(() =>
                {
                    this.gameMonitorService.SetMonitorGames(this.GetGames().ToList());
                    NotityGamecater();
                });
            });
        }

        /// <summary>
        /// All errors are logged and swallowed, so the returned task completes normally even when
        /// removal fails. For user-list entries the cached game is left in place here; it leaves
        /// the cache only when a list-updated handler no longer finds its GUID.
        /// </summary>
        public Task RemoveGameAsync(Game game)
        {
            return Task.Run(async () =>
            {
                try
                {
                    await this.RemoveGame(game);
                    // After removal, the game is marked as not owned in the deals service only
                    // when that service exists and is initialized; otherwise this just logs and
                    // returns.
                    if (dealsService == null || dealsService.Status != DealsServiceStatuses.Initialized)
                    {
                        LogService.Error($"cancel add own game to deal:{game.Name},dealservice is not init");
                        return;
                    }

                    // The deals entry is found by the game's display name, not by its GUID, so
                    // only a game whose name matches a deals entry is marked as not owned.
                    Interfaces.Deals.Modes.Game gameInPupu = await dealsService.GetGameByNameAsync(game.Name);
                    if (gameInPupu != null)
                    {
                        await dealsService.SetGameIsUserOwnedAsync(gameInPupu, false);
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error($"gameName:{game.Name}  " + "removegame failed:" + ex.Message + ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Gets a snapshot copy of the game list.
        /// </summary>
        /// <returns>A snapshot copy of the game list.</returns>
        public IEnumerable<MelraZo.Interfaces.Games.Models.Game> GetGames()
        {
            // Callers that read the list mid-scan cause the scan-started event to be raised again,
            // so late subscribers still see that a scan is running.
            if (this.isScanning)
            {
                this.RaiseGameScanStartedEvent();
            }
            List<Game> ret = new List<Game>();
            // Hidden games are skipped and visible ones cloned, so callers never hold references
            // into the cache.
            if (this.games != null && this.games.Count > 0)
            {
                lock (this.gamesInitSyncObj)
                {
                    try
                    {
                        foreach (var game in this.games)
                        {
                            if (!game.IsHidden)
                            {
                                ret.Add(game.Clone());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The catch sits outside the loop, so a failure while cloning ends the
                        // loop early and the games cloned up to that point are still returned.
                        LogService.Error("GetGames failed" + ex.Message + ex.StackTrace);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// The caller's game is used only for its GUID and name; the launch itself goes to the
        /// manager by GUID. Errors from boosting or launching are wrapped with the game name and
        /// rethrown, so auto boost may already have started when the launch fails.
        /// </summary>
        public async Task LaunchGame(Game game)
        {
            // This check sits outside the try, so when no user is logged in the property's own
            // exception reaches the caller unwrapped rather than this message.
            if (this.GameManager == null)
            {
                string errorMessage = $"gameName:{game.Name}  " + "LaunchGame failed : game manager client does not init successfully";
                LogService.Error(errorMessage);
                throw new Exception(errorMessage);
            }

            // An empty GUID means the game has no manager entry, so the launch is refused with an
            // exception.
            if (game.ID.GameGUID != Guid.Empty)
            {
                try
                {                    
                    if (this.boostService != null)
                    {
                        var boostConfig = await this.boostService.GetBoostConfig();
                        if (boostConfig.IsAutoBoost)
                        {
                            // With auto boost set, boosting starts and the main window is hidden
                            // before the game is launched.
                            await this.boostService.StartBoost(true, true);                            
                            // The method resumes on the caller's context after each await, so a
                            // call made from the UI thread also reaches Hide on the UI thread.
                            if (System.Windows.Application.Current.MainWindow != null)
                            {
                                System.Windows.Application.Current.MainWindow.Hide();
                            }
                        }
                    }

                    LogService.Info($"LaunchGame :{game.Name}");
                    this.GameManager.LaunchGame(game.ID.GameGUID);
                }
                catch (Exception ex)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "LaunchGame failed :";
                    LogService.Error(errorMessage + ex.Message + ex.StackTrace);
                    throw new Exception(errorMessage, ex);
                }
            }
            else
            {
                string errorMessage = $"gameName:{game.Name}  " + "LaunchGame failed : entry GUID does not exist";
                LogService.Error(errorMessage);
                throw new Exception(errorMessage);
            }
        }

        /// <summary>
        /// The GUID is looked up through its default string form in the full cache, hidden games
        /// included; an unknown GUID is logged and the call returns without an error.
        /// </summary>
        public async Task LaunchGame(Guid guid)
        {
            LogService.Info($"LaunchGame by guid :{guid}");
            var game = this.GetCachedGame(guid.ToString());
            if (game != null)
            {
                await LaunchGame(game);
            }
            else
            {
                LogService.Info($"LaunchGame by guid :{guid}, do not find game");
            }
        }

        /// <summary>
        /// Resolves through the full cached list, hidden games included, so a hidden game can still
        /// be launched by name; no match is logged and returns without an error.
        /// </summary>
        public async Task LaunchGame(string gameName)
        {
            LogService.Info($"LaunchGame by name :{gameName}");
            var game = this.GetCachedGameByName(gameName);
            if (game != null)
            {
                await LaunchGame(game);
            }
            else
            {
                LogService.Info($"LaunchGame by game :{gameName}, do not find game");
            }
        }

        /// <summary>
        /// The Modify methods share one pattern: find the signature, write to the manager, then
        /// mirror the value into the cached game and publish a change. A missing signature throws
        /// outside the try and reaches the caller unwrapped; manager errors are wrapped with the
        /// game name.
        /// </summary>
        public Task ModifyGameLaunchParams(Game game, string newParams)
        {
            return Task.Run(() =>
            {
                GameInfo gameInfo = this.GetGameInfo(game);
                if (gameInfo == null)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Modify Game Launch Params failed: game does not exist GameName:" + game.Name;
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage);
                }

                try
                {
                    // Only Success counts as done; any other code becomes an exception whose
                    // message is the code's name, which the catch below then wraps.
                    GameScannerErrorCode e = this.GameManager.SetUserLaunchParameters(gameInfo, newParams);
                    if (e != GameScannerErrorCode.Success)
                    {
                        throw new Exception(e.ToString());
                    }

                    // The manager write has already succeeded here, so a game that is missing from
                    // the cache only skips the mirror and the event, without an error.
                    var cachedGame = this.GetCachedGame(game);
                    if (cachedGame != null)
                    {
                        cachedGame.LaunchParams = newParams;
                        this.RaiseGameSettingChangedEvent(cachedGame, Interfaces.Games.Models.Game.LaunchParamsPropertyName);
                    }
                }
                catch (Exception ex)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Modify Game Launch Params failed:  " + $"GameName:{ game.Name }" + $"{ex.Message}";
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage, ex);
                }
            });
        }

        /// <summary>
        /// Same pattern as ModifyGameLaunchParams, writing the alias. Only NickName changes; the
        /// display Name taken from the signature stays as it was.
        /// </summary>
        public Task ModifyGameNickName(Game game, string newNickName)
        {
            return Task.Run(() =>
            {
                GameInfo gameInfo = this.GetGameInfo(game);
                if (gameInfo == null)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Modify Game NickName failed: game does not exist GameName:" + game.Name;
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage);
                }

                try
                {
                    GameScannerErrorCode e = this.GameManager.SetAlias(gameInfo, newNickName);
                    if (e != GameScannerErrorCode.Success)
                    {
                        throw new Exception(e.ToString());
                    }

                    var cachedGame = this.GetCachedGame(game);
                    if (cachedGame != null)
                    {
                        cachedGame.NickName = newNickName;
                        this.RaiseGameSettingChangedEvent(cachedGame, Interfaces.Games.Models.Game.NickNamePropertyName);
                    }
                }
                catch (Exception ex)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Modify Game NickName failed:  " + $"GameName:{ game.Name }" + $"{ex.Message}";
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage, ex);
                }
            });
        }

        /// <summary>
        /// Same pattern, writing the working directory. The new folder is stored in both
        /// WorkDirectory and MonitorWorkPath.
        /// </summary>
        public Task ModifyGameWorkDirectory(Game game, string newWorkPath)
        {
            return Task.Run(() =>
            {
                GameInfo gameInfo = this.GetGameInfo(game);
                if (gameInfo == null)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Modify Game WorkPath failed: game does not exist GameName:" + game.Name;
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage);
                }

                try
                {
                    GameScannerErrorCode e = this.GameManager.SetWorkingDirectory(gameInfo, newWorkPath);
                    if (e != GameScannerErrorCode.Success)
                    {
                        throw new Exception(e.ToString());
                    }

                    var cachedGame = this.GetCachedGame(game);
                    if (cachedGame != null)
                    {
                        cachedGame.WorkDirectory = newWorkPath;
                        // The user's folder replaces whatever monitor path GenerateGame derived
                        // from the default folder fields.
                        cachedGame.MonitorWorkPath = newWorkPath;
                        this.RaiseGameSettingChangedEvent(cachedGame, Interfaces.Games.Models.Game.WorkDirectoryPropertyName);
                    }
                }
                catch (Exception ex)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Modify Game WorkPath failed:  " + $"GameName:{ game.Name }" + $"{ex.Message}";
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage, ex);
                }
            });
        }

        /// <summary>
        /// Changes only the cached flag, never the manager. The event fires only on an actual
        /// change, so repeated calls with the same value raise nothing.
        /// </summary>
        public Task ModifyGameIsRunningState(Game game, bool isRunning)
        {
            return Task.Run(() =>
            {
                Game cachedGame = this.GetCachedGame(game);
                if (cachedGame == null)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Modify Game IsRunning failed: game does not exist GameName:" + game.Name;
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage);
                }

                if (cachedGame.IsRunning != isRunning)
                {
                    cachedGame.IsRunning = isRunning;
                    this.RaiseGameSettingChangedEvent(cachedGame, Interfaces.Games.Models.Game.IsRunningPropertyName);
                }

            });
        }

        public Task ModifyGameTotalPlayedTime(Game game, TimeSpan totalPlayedTime)
        {
            return Task.Run(() =>
            {
                var gameInfo = this.GetGameInfo(game);
                if (gameInfo == null)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Modify Game TotalPlayTime failed: game does not exist GameName:" + game.Name;
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage);
                }
            });
        }

        /// <summary>
        /// Reloads both caches from the manager, then either starts a real scan or reports one as
        /// finished at once. If the reload throws, the exception faults the returned task before
        /// any scan event is raised.
        /// </summary>
        public Task StartScanGamesAsync(bool forceToScan)
        {
            return Task.Run(() =>
            {
                if (this.GameManager == null)
                {
                    LogService.Error("StartScan failed : game manager client does not init successfully");
                    throw new Exception("StartScan failed : game manager client does not init successfully");
                }
                // An empty cache means the games were not loaded yet, so the monitor is seeded
                // from the games found while the list is rebuilt.
                if (this.games.Count == 0)
                {
                    //cant find  games in xml
                    this.needToInitMonitor = true;
                }
                this.GetGamelistFromService();
                if (this.needToInitMonitor)
                {
                    // Not awaited: the monitor refresh runs in the background while the method
                    // goes on to raise the scan-started event.
                    Task.Run(() =>
                    {
                        this.gameMonitorService.SetMonitorGames(this.GetGames().ToList());
                        NotityGamecater();
                    });
                    // The counter and flag are reset once the full list has been pushed to the
                    // monitor, so later discoveries do not trigger batch refreshes.
                    this.initMoniterTmpCount = 0;
                    this.needToInitMonitor = false;
                }
                this.RaiseGameScanStartedEvent();

                // Without forceToScan no real scan runs; the finished event is raised at once so
                // listeners waiting for a scan to end are still released.
                if (forceToScan)
                {
                    // isScanning stays true until GameManager_GameScanFinishedEventEx clears it,
                    // and GetGames raises the scan-started event again while it is set.
                    this.isScanning = true;
                    LogService.Info("StartScanGamesAsync", "StartScanGamesAsync");
                    // Nothing is read back from StartScan here; found games arrive through
                    // GameManager_GameFoundEvent and the end of the scan through
                    // GameManager_GameScanFinishedEventEx.
                    this.GameManager.StartScan();
                }
                else
                {
                    LogService.Info("GameService: RaiseGameScanFinishedEvent without real scan");
                    this.RaiseGameScanFinishedEvent();
                }
            });
        }

        /// <summary>
        /// Same write-then-mirror pattern. Hiding publishes GameHidedEvent, which also refreshes
        /// the monitor; unhiding publishes the game as newly found, so subscribers to found games
        /// receive it again, and in that case the monitor is not refreshed.
        /// </summary>
        public Task ModifyGameHiddenState(Game game, bool isHidden)
        {
            return Task.Run(() =>
            {
                var gameInfo = this.GetGameInfo(game);
                if (gameInfo == null)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Switch game Hidden failed: game does not exist GameName:" + game.Name;
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage);
                }

                try
                {
                    GameScannerErrorCode e = this.GameManager.SetHiddenState(gameInfo, isHidden);
                    if (e != GameScannerErrorCode.Success)
                    {
                        throw new Exception(e.ToString());
                    }

                    var cachedGame = this.GetCachedGame(game);
                    if (cachedGame != null)
                    {
                        cachedGame.IsHidden = isHidden;
                        if (isHidden)
                        {
                            this.RaiseGameHidedEvent(cachedGame);
                        }
                        else
                        {
                            this.RaiseNewGameFoundEvent(cachedGame);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Switch game Hidden failed:  " + $"GameName:{ game.Name }" + $"{ex.Message}";
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage, ex);
                }
            });
        }

        /// <summary>
        /// Same pattern as the other Modify methods, writing the favorite flag and publishing a
        /// favorite change.
        /// </summary>
        public Task ModifyGameFavoriteState(Game game, bool isFavorite)
        {
            return Task.Run(() =>
            {
                GameInfo gameInfo = this.GetGameInfo(game);
                if (gameInfo == null)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Switch game favorite failed: game does not exist GameName:" + game.Name;
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage);
                }

                try
                {
                    GameScannerErrorCode e = this.GameManager.SetFavoriteState(gameInfo, isFavorite);
                    if (e != GameScannerErrorCode.Success)
                    {
                        throw new Exception(e.ToString());
                    }

                    var cachedGame = this.GetCachedGame(game);
                    if (cachedGame != null)
                    {
                        cachedGame.IsFavorited = isFavorite;
                        this.RaiseGameSettingChangedEvent(cachedGame, Interfaces.Games.Models.Game.IsFavoritedPropertyName);
                    }
                }
                catch (Exception ex)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Switch game favorite failed:  " + $"GameName:{ game.Name }" + $"{ex.Message}";
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage, ex);
                }
            });
        }

        /// <summary>
        /// Same pattern, writing the overlay flag; the game caster's InitGameCatcher is then also
        /// called, as it is after every monitor refresh.
        /// </summary>
        public Task ModifyGameOverlayOnState(Game game, bool isOn)
        {
            return Task.Run(() =>
            {
                GameInfo gameInfo = this.GetGameInfo(game);
                if (gameInfo == null)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Switch game Overlay failed: game does not exist GameName:" + game.Name;
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage);
                }

                try
                {
                    GameScannerErrorCode e = this.GameManager.SetOverlayState(gameInfo, isOn);
                    if (e != GameScannerErrorCode.Success)
                    {
                        throw new Exception(e.ToString());
                    }

                    var cachedGame = this.GetCachedGame(game);
                    if (cachedGame != null)
                    {
                        cachedGame.IsOverlayON = isOn;
                        this.RaiseGameSettingChangedEvent(cachedGame, Interfaces.Games.Models.Game.IsOverlayONPropertyName);
                        this.NotityGamecater();
                    }
                }
                catch (Exception ex)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Switch game Overlay failed:  " + $"GameName:{ game.Name }" + $"{ex.Message}";
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage, ex);
                }
            });
        }

        /// <summary>
        /// Custom covers are PNG files in the custom cover folder, named from the entry GUID. A
        /// game without a cached signature is logged and the call returns normally. Unlike the
        /// other Modify methods, nothing here goes through the manager.
        /// </summary>
        public async Task ModifyGameCustomCover(Game game, BitmapSource cover)
        {
            GameSignature gs = this.GetCachedGameSignature(game);
            if (gs == null)
            {
                LogService.Info($"gameName:{game.Name}  " + "Modify game cover failed: game not found GameName:" + game.Name);
                return;
            }

            // Guid.ToString gives only hex digits and hyphens, none of which is an invalid
            // file-name character, so GenerateGameCoverName returns the GUID string unchanged.
            String gameCoverName = GenerateGameCoverName(gs.EntryGUID.ToString());
            string customGameCoverPath = string.Format("{0}\\{1}.png", CommonPaths.CustomGameCoverDirectory, gameCoverName);

            var cachedGame = this.GetCachedGame(game);
            if (cachedGame != null)
            {
                // A null cover resets to the default: the custom file is deleted and the type
                // falls back to DefaultCover when a default file exists, otherwise to Icon. The change
                // event is raised even when there was no file.
                if (cover == null)
                {
                    LogService.Info($"gameName:{game.Name}  " + "Modify game cover failed: cover is null GameName:" + game.Name + ", set to default");
                    if (File.Exists(customGameCoverPath))
                    {
                        File.Delete(customGameCoverPath);
                        cachedGame.Cover.CustomCover = string.Empty;
                        string defaultGameCoverPath = string.Format("{0}\\{1}.png", CommonPaths.DefaultGameCoverDirectory, gameCoverName);
                        if (File.Exists(defaultGameCoverPath))
                        {
                            cachedGame.Cover.CoverType = GameCoverTypes.DefaultCover;
                            cachedGame.Cover.DefaultCover = defaultGameCoverPath;
                        }
                        else
                        {
                            cachedGame.Cover.CoverType = GameCoverTypes.Icon;
                        }
                    }
                }
                else
                {
                    // The bitmap is read on a pool thread, so it has to be frozen, as AddGameAsync
                    // does, or the save throws and the exception reaches the caller.
                    await Task.Run(() =>
                    {
                        SystemFileHelper.SavePngImage(customGameCoverPath, cover);
                    });

                    cachedGame.Cover.CustomCover = customGameCoverPath;
                    cachedGame.Cover.CoverType = GameCoverTypes.CustomCover;
                }

                this.RaiseGameSettingChangedEvent(cachedGame, Interfaces.Games.Models.Game.CoverPropertyName);
            }
        }

        /// <summary>
        /// The brush is written to the manager through its string form and then stored in the
        /// cached cover as it is; it is later read on other threads, so frozen brushes such as
        /// those from GetDefaultBackground fit here.
        /// </summary>
        public Task ModifyGameIconBackground(Game game, Brush background)
        {
            return Task.Run(() =>
            {
                GameInfo gameInfo = this.GetGameInfo(game);
                if (gameInfo == null)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Switch game IconBackground failed: game does not exist GameName:" + game.Name;
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage);
                }

                try
                {
                    // The brush is stored through its string form, which for a SolidColorBrush is
                    // its color, for example "#FF102030".
                    GameScannerErrorCode e = this.GameManager.SetGameColor(gameInfo, background.ToString());
                    if (e != GameScannerErrorCode.Success)
                    {
                        throw new Exception(e.ToString());
                    }

                    Game cachedGame = this.GetCachedGame(game);
                    if (cachedGame != null)
                    {
                        cachedGame.Cover.IconBackground = background;
                        this.RaiseGameSettingChangedEvent(cachedGame, Interfaces.Games.Models.Game.CoverPropertyName);
                    }
                }
                catch (Exception ex)
                {
                    string errorMessage = $"gameName:{game.Name}  " + "Switch game iconbackground failed:  " + $"GameName:{ game.Name }" + $"{ex.Message}";
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage, ex);
                }
            });
        }

        /// <summary>
        /// Answers from the game monitor for a process id; a process the monitor does not know
        /// gives an empty string rather than null.
        /// </summary>
        public String GetCurrentRunningGameName(String pid)
        {
            var tmpGames = this.gameMonitorService.GetCuurentRunningGameByPid(pid);
            if(tmpGames != null)
            {
                return tmpGames.Name;
            }
            else
            {
                return string.Empty;
            }          
        }

        /// <summary>
        /// Comes from the game monitor, not from the cached list, so it reflects what the monitor
        /// is tracking.
        /// </summary>
        public List<Game> GetCurrentRunningGames()
        {
            return this.gameMonitorService.GetCurrentRunningGames();
        }

        public void OnUserLoggedOut()
        {
            // Logout only clears the caches; the manager client and its user ID stay as they were.
            this.games.Clear();
            this.gameSignatures.Clear();
        }

        public void Dispose()
        {
            // The paid-label subscription made in the constructor is removed first, before the
            // client events and the monitor.
            this.UnSubscribeDealsPaidGameLabelsChangedEvent();

            // This assumes GameManager was created; events added here must also be removed here.
            this.gameManager.GameFoundEvent -= this.GameManager_GameFoundEvent;
            this.gameManager.GameManagerServiceStartedEvent -= this.GameManager_GameManagerServiceStartedEvent;
            this.gameManager.GameManagerServiceStatusPollingEvent -= this.GameManager_GameManagerServiceStatusPollingEvent;
            this.gameManager.GameManagerServiceStoppedEvent -= this.GameManager_GameManagerServiceStoppedEvent;
            this.gameManager.GameScanFinishedEventEx -= this.GameManager_GameScanFinishedEventEx;
            this.gameManager.LocalGameListXmlUpdatedEvent -= this.GameManager_LocalGameListXmlUpdatedEvent;
            this.gameManager.UserGameListXmlUpdatedEvent -= this.GameManager_UserGameListXmlUpdatedEvent;
            this.gameManager.UserGameSignatureUpdatedEvent -= this.GameManager_UserGameSignatureUpdatedEvent;
            this.gameManager.LocalGameSignatureUpdatedEvent -= this.GameManager_LocalGameSignatureUpdatedEvent;
            this.gameManager.GameStartedEvent -= this.GameManager_GameStartedEvent;
            this.gameManager.GameStoppedEvent -= this.GameManager_GameStoppedEvent;
            this.gameManager.LeagueOfLegendsLauncherStartedEvent -= this.GameManager_LeagueOfLegendsLauncherStartedEvent;
            this.gameManager.LeagueOfLegendsLauncherStoppedEvent -= this.GameManager_LeagueOfLegendsLauncherStoppedEvent;


            this.gameMonitorService.Dispose();
        }

        /// <summary>
        /// FPS data is keyed by the game's GUID in default string form, the same form the monitor
        /// passes to its end and saved-data callbacks.
        /// </summary>
        public Task<List<FPSRecord>> GetFpsRecords(Game game)
        {
            var guid = game.ID.GameGUID;
            return Task.Run(() =>
            {
                return gameMonitorService.GetFPSDatas(game.ID.GameGUID.ToString());
            });
        }


        /// <summary>
        /// Synchronous counterpart of GetFpsRecords, answered by the monitor from the same GUID
        /// string key.
        /// </summary>
        public int GetMaxFps(Game game)
        {
            var guid = game.ID.GameGUID;
            return gameMonitorService.GetMaxFps(game.ID.GameGUID.ToString());
        }

        public DateTime GetFpsLastplayedTime(Game game)
        {
            var guid = game.ID.GameGUID;
            return gameMonitorService.GetLastPlayedTime(game.ID.GameGUID.ToString());
        }

        /// <summary>
        /// Asks the manager for the signature's default color and turns it into a frozen
        /// SolidColorBrush. An unknown game, a null color string or any failure, such as a string
        /// ColorConverter cannot parse, gives null.
        /// </summary>
        public Task<SolidColorBrush> GetDefaultBackground(Game game)
        {
            return Task.Run(() =>
            {

                GameSignature gs = this.GetCachedGameSignature(game);
                if (gs == null)
                {
                    LogService.Error($"gameName:{game.Name}  " + "get game defaultBackground failed: game does not exist GameName:" + game.Name);
                    return null;
                }
                try
                {
                    string result = this.GameManager.GetDefaultColorFromGameSignature(gs);
                    if (result != null)
                    {
                        // Frozen so the brush, made here on a pool thread, can be used by the
                        // caller on the UI thread.
                        SolidColorBrush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(result));
                        brush.Freeze();
                        return brush;
                    }

                    return null;
                }
                catch (Exception ex)
                {
                    LogService.Error($"gameName:{game.Name}  " + "Switch game iconbackground failed:  " + $"GameName:{ game.Name }" + $"{ex.Message}");
                    return null;
                }
            });
        }

        public Task<SolidColorBrush> GetDefaultBackground(string path)
        {
            return Task.Run(() =>
            {
                // The extension picks how the color is found: .exe from the program, .url from a
                // Steam link, anything else as an image; no extension gives null.
                var extensionName = (new System.IO.FileInfo(path).Extension ?? string.Empty).ToLower();
                string result = string.Empty;
                if (string.IsNullOrEmpty(extensionName))
                {

                    return null;
                }
                else
                {
                    if (extensionName == ".exe")
                    {
                        result = this.gameManager.GetDefaultColorFromExe(path);
                    }
                    else if (extensionName == ".url")
                    {
                        result = this.gameManager.GetDefaultColorFromSteamUrl(path);
                    }
                    else
                    {
                        result = this.gameManager.GetDefaultColorFromImage(path);
                    }
                }

                if (string.IsNullOrEmpty(result))
                {
                    return null;
                }
                else
                {
                    // This overload has no catch, so a color string that cannot be parsed throws
                    // here and faults the returned task.
                    SolidColorBrush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(result));
                    brush.Freeze();
                    return brush;
                }
            });
        }

        #region Fps backgrond
        /// <summary>
        /// Loaded lazily from the FpsBackground.xml user-data file by InitFpsbackgroundLst on the
        /// first get or set, kept in memory afterwards, and written back whole after every change.
        /// </summary>
        private List<FPSBackground> lstFpsBackgrounds = null;
        /// <summary>
        /// Entries are found by exact string match of their Guid, and callers always get a copy, so
        /// edits to the result are kept only when passed back through SetFPSBackground.
        /// </summary>
        public FPSBackground GetFPSBackground(string guid)
        {
            try
            {
                if (lstFpsBackgrounds == null)
                {
                    InitFpsbackgroundLst();
                }

                lock (this.fpsSyncObj)
                {
                    foreach (var backgrond in lstFpsBackgrounds)
                    {
                        // Backgrounds are matched by GUID string and copies are returned; an
                        // unknown GUID gives a new, unsaved background.
                        if (backgrond.Guid != null && backgrond.Guid.Equals(guid))
                        {
                            return backgrond.Copy();
                        }
                    }

                    return new FPSBackground() { Guid = guid };
                }
            }
            catch (Exception ex)
            {
                LogService.Error("GetFPSBackground failed" + ex.Message + ex.StackTrace);
                // Any failure, a load error included, gives the same fresh background as an
                // unknown GUID, so callers never receive null.
                return new FPSBackground() { Guid = guid };
            }
        }

        /// <summary>
        /// Updates the matching entry's background, opacity and image path in place, or adds a copy
        /// of the argument when no entry matches; the argument object itself is never put into the
        /// list.
        /// </summary>
        public void SetFPSBackground(FPSBackground fpsBackground)
        {
            try
            {
                if (lstFpsBackgrounds == null)
                {
                    InitFpsbackgroundLst();
                }
                // The same file name is built in InitFpsbackgroundLst and RemoveFpsBackground; all
                // three must use the same name to read and write the same file.
                var fileName = string.Format("{0}.xml", "FpsBackground");
                lock (this.fpsSyncObj)
                {
                    bool isModified = false;
                    foreach (var backgrond in lstFpsBackgrounds)
                    {
                        if (backgrond.Guid != null && backgrond.Guid.Equals(fpsBackground.Guid))
                        {
                            backgrond.Background = fpsBackground.Background;
                            backgrond.Opacity = fpsBackground.Opacity;
                            // Clearing the image path deletes the old image file, so a background
                            // never points to a stale image.
                            if (string.IsNullOrEmpty(fpsBackground.BackgroundImgPath)
                                && !string.IsNullOrEmpty(backgrond.BackgroundImgPath)
                                && System.IO.File.Exists(backgrond.BackgroundImgPath))
                            {
                                System.IO.File.Delete(backgrond.BackgroundImgPath);
                            }
                            backgrond.BackgroundImgPath = fpsBackground.BackgroundImgPath;
                            isModified = true;
                            break;
                        }
                    }

                    if (!isModified)
                    {
                        lstFpsBackgrounds.Add(fpsBackground.Copy());
                    }
                }

                // The whole list is saved after every change, outside the lock.
                StorageService.SaveFile(StorageFolders.UserData, fileName, SystemFileHelper.Serialize<List<FPSBackground>>(lstFpsBackgrounds), true);
            }
            catch (Exception ex)
            {
                LogService.Error("SetFPSBackground failed" + ex.Message + ex.StackTrace);
            }
        }

        #endregion

        #region paidDeals ,zsliver

        /// <summary>
        /// Fetches the paid-game list and reapplies labels to every cached game with change events
        /// on. With no deals service, or a null list from it, paidGames stays null, so
        /// AddGameToCacheList calls this again for each new game.
        /// </summary>
        private void GetZSilverLabel()
        {
            if(this.dealsService != null)
            {
                // The service call runs before paidGameSyncObj is taken, so that lock covers only
                // the swap of the list reference.
                var tmpLst = this.dealsService.GetDoubleLabelGames(); 
                lock (this.paidGameSyncObj)
                {
                    this.paidGames = tmpLst;
                }
                // A null list from the deals service skips relabelling entirely, so games keep the
                // labels they already had.
                if (this.paidGames != null && this.games != null)
                {
                    if (this.games.Count > 0)
                    {
                        List<Game> tmpGameLst = new List<Game>();
                        // The game list is copied under the lock and labels are applied outside
                        // it, so the game lock is never held while the paid-game lock is taken.
                        lock (this.gamesInitSyncObj)
                        {
                            foreach (var game in this.games)
                            {
                                tmpGameLst.Add(game);
                            }
                        }
                       
                        foreach (var game in tmpGameLst)
                        {
                            AssignZsilverLabel(game, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A game is labelled when its GUID matches a paid-game entry; rate and flags are copied
        /// only if they differ, so unchanged games raise no event.
        /// </summary>
        private void AssignZsilverLabel(Game game, bool raiseEvent = false)
        {
            bool isModified = false;
            var isPaidGame = false;
            lock (this.paidGameSyncObj)
            {
                // This runs only after GetZSilverLabel has assigned paidGames; with no deals
                // service or no list, no game is a paid game.
                foreach (var paidGame in paidGames ?? new List<PtPGameInfo>())
                {
                    // The first entry whose EntryID equals the game's GUID decides the label;
                    // later entries with the same ID are not looked at.
                    if (paidGame.EntryID.Equals(game.ID.GameGUID))
                    {
                        isPaidGame = true;
                        if (!game.ShowZsilverLabel
                                 || !object.Equals(game.MinutelyZSilverRate, paidGame.MinutelyZSilverRate)
                                 || game.ShowZSilverFeaturedFlag != (paidGame.Flag == PtPGameFlags.Featured)
                                 || game.ShowZSilverDoubleFlag != (paidGame.Flag == PtPGameFlags.Double))
                        {
                            game.ShowZsilverLabel = true;
                            game.MinutelyZSilverRate = paidGame.MinutelyZSilverRate;
                            // Flag holds one value, so Featured and Double are mutually exclusive
                            // and at most one of the two flags is set on a game.
                            game.ShowZSilverFeaturedFlag = paidGame.Flag == PtPGameFlags.Featured;
                            game.ShowZSilverDoubleFlag = paidGame.Flag == PtPGameFlags.Double;
                            isModified = true;
                        }
                        break;
                    }
                }
            }

            // A game missing from the paid list has its label, rate and flags cleared, but only if
            // it was labelled before.
            if (!isPaidGame && game.ShowZsilverLabel)
            {
                game.ShowZsilverLabel = false;
                game.MinutelyZSilverRate = 0;
                game.ShowZSilverDoubleFlag = false;
                game.ShowZSilverFeaturedFlag = false;
                isModified = true;
            }

            // Events are raised only when the caller asks, since new games are announced through
            // the game-found event instead.
            if (isModified & raiseEvent)
            {
                this.RaiseGameSettingChangedEvent(game, Interfaces.Games.Models.Game.ShowZsilverLabelPropertyName);
            }
        }

        #endregion 

        /// <summary>
        /// Called from RaiseGameDeletedEvent. When the backgrounds were never loaded, there is
        /// nothing in memory to remove and the file is left untouched.
        /// </summary>
        private void RemoveFpsBackground(string guid)
        {
            try
            {
                if (lstFpsBackgrounds == null)
                {
                    return;
                }
                var fileName = string.Format("{0}.xml", "FpsBackground");
                lock (this.fpsSyncObj)
                {
                    FPSBackground t = null;
                    foreach (var backgrond in lstFpsBackgrounds)
                    {
                        // Entries with a null Guid make this comparison throw; the catch below
                        // logs it and the file is not rewritten.
                        if (backgrond.Guid.Equals(guid))
                        {
                            t = backgrond;
                            break;
                        }
                    }

                    if (t != null)
                    {
                        lstFpsBackgrounds.Remove(t);
                    }
                }

                // The file is saved even when no entry matched, rewriting it with the same
                // contents.
                StorageService.SaveFile(StorageFolders.UserData, fileName, SystemFileHelper.Serialize<List<FPSBackground>>(lstFpsBackgrounds), true);
            }
            catch (Exception ex)
            {
                LogService.Error("RemoveFpsBackground failed:" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// The boolean from TryGetFile is not used; an empty or null string leaves the list
        /// unloaded. If Deserialize throws, the list stays null and the callers' catch blocks log
        /// it, so the next call tries the load again.
        /// </summary>
        private void InitFpsbackgroundLst()
        {
            var fileName = string.Format("{0}.xml", "FpsBackground");
            string tmpStr;
            StorageService.TryGetFile(StorageFolders.UserData, fileName, out tmpStr);
            if (!string.IsNullOrEmpty(tmpStr))
            {
                lstFpsBackgrounds = SystemFileHelper.Deserialize<List<FPSBackground>>(tmpStr);
            }
            // A missing or unreadable file leaves an empty list, so lookups always have a list to
            // search.
            if (lstFpsBackgrounds == null)
            {
                lstFpsBackgrounds = new List<FPSBackground>();
            }
        }

        /// <summary>
        /// Called after every monitor refresh and after overlay changes, so the game caster is
        /// re-initialized after each change; with no game caster imported it does nothing.
        /// </summary>
        private void NotityGamecater()
        {
            _gameCasterSerivce?.InitGameCatcher();
        }

        private void GetGamelistFromService()
        {
            lock (this.gamesInitSyncObj)
            {
                // Both caches are emptied first and rebuilt from the local list and then the user
                // list; AddGameToCacheList drops any GUID already present, so a game in both lists
                // appears once, taken from the local list.
                this.games.Clear();
            }
            lock (this.gameSignatureInitSyncObj)
            {
                this.gameSignatures.Clear();
            }
            try
            {
                // Every signature counts as new after the clear, so GameFoundEvent is raised for
                // each visible game during the reload and subscribers see the list rebuilt from
                // empty.
                List<GameSignature> localList = this.GameManager.GetLocalGameList();
                if (localList != null && localList.Count > 0)
                {
                    foreach (GameSignature gameSignature in localList)
                    {
                        this.AddGameToCacheList(gameSignature);
                    }
                }

                List<GameSignature> userGameList = this.GameManager.GetUserGameList();
                if (userGameList != null && userGameList.Count > 0)
                {
                    foreach (GameSignature gameSignature in userGameList)
                    {
                        this.AddGameToCacheList(gameSignature);
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("get game list failed :" + ex.Message + ex.StackTrace);
                // The failure is rethrown so StartScanGamesAsync fails too, instead of scanning
                // with half-filled caches.
                throw ex;
            }
        }

        /// <summary>
        /// Returns the cached game for a known GUID without touching it, or builds, labels, caches
        /// and announces a new one. Returns null when GenerateGame fails, and in that case caches
        /// nothing, not even the signature.
        /// </summary>
        private Game AddGameToCacheList(GameSignature gs)
        {
            Game gameInList = null;
            gameInList = this.GetCachedGame(gs);

            if (gameInList == null)
            {
                //new game
                Game newGame = this.GenerateGame(gs);
                if (newGame != null)
                {
                    // GenerateGameCover reads the GUID and name that GenerateGame has just set,
                    // and never throws, falling back to an empty cover on failure.
                    newGame.Cover = this.GenerateGameCover(newGame, gs);

                    // The signature is cached before the game, so any code that finds the game by
                    // GUID can also find its signature.
                    lock (this.gameSignatureInitSyncObj)
                    {
                        this.gameSignatures.Add(gs);
                    }

                    // The paid-game list is loaded lazily on the first new game, so labels can be
                    // assigned before the deals service raises its change event.
                    if (this.paidGames == null)
                    {
                        GetZSilverLabel();
                    }

                    // Applied before the game is added to the list, so readers of the cache never
                    // see the game before its label is set.
                    AssignZsilverLabel(newGame);

                    lock (this.gamesInitSyncObj)
                    {
                        this.games.Add(newGame);
                    }

                    // While the monitor is being seeded after an empty start, it is refreshed
                    // every 5 new games, so a scan of 12 games pushes two partial lists and the
                    // final list comes from the scan-finished handler.
                    if (this.needToInitMonitor)
                    {
                        this.initMoniterTmpCount++;
                        if (this.initMoniterTmpCount == 5)
                        {
                            Task.Run(() =>
                            {
                                this.gameMonitorService.SetMonitorGames(this.GetGames().ToList());
                                NotityGamecater();
                            });
                            this.initMoniterTmpCount = 0;
                        }
                    }
                    // RaiseNewGameFoundEvent skips hidden games, so hidden entries are cached but
                    // the UI is never told about them.
                    this.RaiseNewGameFoundEvent(newGame);
                }

                gameInList = newGame;
            }

            return gameInList;
        }

        /// <summary>
        /// Stores the ID for the user-list filter and registers it with the manager under
        /// AppName.NAME_2. An empty or null ID throws before anything is stored.
        /// </summary>
        private void SetUniqueUserID(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new Exception("set unique user id failed : user id is null");
            }

            currentUserUniqueId = id;

            if (this.GameManager != null)
            {
                this.GameManager.ConfigureUniqueUserId(AppName.NAME_2, id);

                LogService.Info("set unique user id : " + id);
            }
            else
            {
                throw new Exception("set unique user id failed : GameManagerClient is null");
            }
        }

        /// <summary>
        /// add game to user game list
        /// </summary>
        /// <returns></returns>
        private Game AddGame(Game game)
        {
            if (this.GameManager == null)
            {
                string errorMessage = "AddGame failed : game manager client does not init successfully " + $"GameName:{ game.Name }";
                LogService.Error(errorMessage);
                throw new Exception(errorMessage);
            }

            LogService.Info($"Add game start :{game.LaunchPath}");

            Game exist = null;
            // A game counts as already added when an existing entry has the same launch path and
            // work directory, compared case-insensitively, so the same exe in two folders gives
            // two entries.
            lock (this.gamesInitSyncObj)
            {
                exist = this.games.FirstOrDefault((g) => string.Equals(g.LaunchPath, game.LaunchPath, StringComparison.InvariantCultureIgnoreCase) && string.Equals(g.WorkDirectory, game.WorkDirectory, StringComparison.InvariantCultureIgnoreCase));
                // Steam URL games may have launch paths that differ from the cached ones, so when the
                // path check finds nothing a steam: launch URL is matched as a second key.
                if (exist == null && !string.IsNullOrEmpty(game.LaunchUrl) && game.LaunchUrl.ToLower().StartsWith("steam:"))
                {
                    exist = this.games.FirstOrDefault((g) => string.Equals(g.LaunchUrl, game.LaunchUrl, StringComparison.InvariantCultureIgnoreCase));
                }
            }

            // Only an unknown game is sent to the manager; a known hidden game is unhidden, and a
            // known visible game is returned unchanged with only a log line.
            if (exist == null)
            {
                LogService.Info($"Add game new game :{game.LaunchPath}");

                // Only exe, params, default folder, source, detection method and overlay are
                // filled in here; the rest of the signature, its entry GUID included, is left at
                // its defaults.
                GameSignature gs = new GameSignature();
                gs.LaunchExe = game.LaunchPath;
                gs.LaunchParams = game.LaunchParams;
                gs.DefaultFolder = game.WorkDirectory;
                gs.SourceEx = GameSignature.GameSourceEx.Manual;
                gs.DetectingMethod = GameSignature.DetectMethod.HARD_DRIVERS | GameSignature.DetectMethod.XML;
                gs.OverlayEnabled = true;

                GameScannerErrorCode e;
                if (!string.IsNullOrEmpty(game.LaunchUrl) && game.LaunchUrl.ToLower().StartsWith("steam:"))
                {
                    LogService.Info(string.Format("AddSteamUrlToUserGameList: [OriginalPath:{0}]", game.LaunchPath));
                    gs.LaunchUrl = game.LaunchUrl;
                    // For a steam: launch URL the manager is given LaunchPath rather than the URL;
                    // gs is then used only for the lookup that follows.
                    e = this.GameManager.AddSteamUrlToUserGameList(game.LaunchPath);
                }
                else
                {
                    LogService.Info(string.Format("AddGameToUserGameList: [OriginalPath:{0}]", game.LaunchPath));
                    e = this.GameManager.AddGameToUserGameList(gs);
                }

                LogService.Info($"Add game  :{game.LaunchPath} result : {e.ToString()}");
                // Success, NAME_ALREADY_USED and ENTRY_ALREADY_EXIST all end in AddGameToCacheList
                // with the matched signature, so the game returned is the cached instance.
                if (e == GameScannerErrorCode.Success)
                {
                    List<GameSignature> userList = this.GameManager.GetUserGameList();
                    if (userList == null)
                    {
                        LogService.Error("Add game failed: userList is null");
                        throw new Exception("Add game failed: userList is null");
                    }

                    // The manager only reports a code, so the new signature is found again by
                    // matching its launch exe, or a launch URL equal to that exe path, which
                    // covers entries added through the Steam URL call.
                    GameSignature matchedGS = userList.FirstOrDefault((m) => m.LaunchExe == gs.LaunchExe || string.Equals(m.LaunchUrl, gs.LaunchExe, StringComparison.InvariantCultureIgnoreCase));
                    if (matchedGS == null)
                    {
                        LogService.Error("Add game failed: userList does not contain the added item");
                        throw new Exception("Add game failed: userList does not contain the added item");
                    }

                    return this.AddGameToCacheList(matchedGS);
                }
                else if (e == GameScannerErrorCode.NAME_ALREADY_USED) // Game entry is already in user gamelist but is deleted.
                {
                    List<GameSignature> userList = this.GameManager.GetUserGameList();
                    if (userList == null)
                    {
                        LogService.Error("Add game failed: userList is null");
                        throw new Exception("Add game failed: userList is null");
                    }

                    GameSignature matchedGS = userList.FirstOrDefault((g) => g.LaunchExe == gs.LaunchExe || string.Equals(g.LaunchUrl, gs.LaunchExe, StringComparison.InvariantCultureIgnoreCase));
                    if (matchedGS == null)
                    {
                        LogService.Error("Add game failed: userList does not contain the added item");
                        throw new Exception("Add game failed: userList does not contain the added item");
                    }

                    // The favorite and hidden resets run before AddGameToCacheList, so
                    // GenerateGame reads the reset settings and the game is cached and announced
                    // as visible.
                    GameInfo gameInfo = new GameInfo(matchedGS);

                    this.GameManager.SetFavoriteState(gameInfo, false);
                    this.GameManager.SetHiddenState(gameInfo, false);

                    return this.AddGameToCacheList(matchedGS);
                }
                else if (e == GameScannerErrorCode.ENTRY_ALREADY_EXIST)
                {
                    // Here the entry is searched in the local scan list instead of the user list,
                    // by exe or, when a URL was given, by launch URL.
                    List<GameSignature> userList = this.GameManager.GetLocalGameList();
                    if (userList == null)
                    {
                        LogService.Error("Add game failed: userList is null");
                        throw new Exception("Add game failed: userList is null");
                    }

                    GameSignature matchedGS = userList.FirstOrDefault((g) => g.LaunchExe == gs.LaunchExe || (gs.LaunchUrl != null && string.Equals(g.LaunchUrl, gs.LaunchUrl, StringComparison.InvariantCultureIgnoreCase)));
                    if (matchedGS == null)
                    {
                        LogService.Error("Add game failed: userList does not contain the added item");
                        throw new Exception("Add game failed: userList does not contain the added item");
                    }

                    GameInfo gameInfo = new GameInfo(matchedGS);

                    this.GameManager.SetFavoriteState(gameInfo, false);
                    this.GameManager.SetHiddenState(gameInfo, false);

                    return this.AddGameToCacheList(matchedGS);
                }
                else
                {
                    string errorMessage = "add game failed :" + e.ToString();
                    // Any other error code fails the add, and AddGameAsync turns that into a
                    // GameAddFailedEvent before rethrowing.
                    LogService.Error(errorMessage);
                    throw new Exception(errorMessage);
                }
            }
            else if (exist.IsHidden == true)
            {
                //hide ,change to unhide
                this.ModifyGameHiddenState(exist, false);
            }
            else
            {
                LogService.Info("Add game info : game exist, game name: " + exist.Name);
            }

            return exist;
        }

        /// <summary>
        /// Wraps GenerateGameCoverBase so a cover problem never stops a game from being cached; on
        /// failure the game gets a blank GameCover.
        /// </summary>
        private GameCover GenerateGameCover(MelraZo.Interfaces.Games.Models.Game game, GameSignature gs)
        {
            try
            {
                return GenerateGameCoverBase(game, gs);
            }
            catch (Exception ex)
            {
                LogService.Error("GenerateGameIcon failed:" + ex.Message);
                return new GameCover();
            }
        }

        private GameCover GenerateGameCoverBase(MelraZo.Interfaces.Games.Models.Game game, GameSignature gs)
        {
            GameCover cover = new GameCover();
            // GenerateGameCoverName never returns an empty string, so the file checks below always
            // run.
            string gameCoverName = GenerateGameCoverName(game.ID.GameGUID.ToString());
            // Icon and background are taken only when the display icon file exists; the cover type
            // is then chosen in order: custom, renamed legacy custom cover, default, none.
            if (!string.IsNullOrEmpty(gs.DisplayIconPath) && System.IO.File.Exists(gs.DisplayIconPath))
            {
                cover.Icon = gs.DisplayIconPath;
                LogService.Info("get game icon : Name:" + game.Name + "  Path:" + gs.DisplayIconPath);

                if (!string.IsNullOrEmpty(cover.Icon))
                {
                    // The manager's stored color becomes the icon background. A string
                    // ColorConverter cannot parse throws out to GenerateGameCover, which then
                    // drops the whole cover, icon included.
                    string background = this.GameManager.GetGameColor(new GameInfo(gs));
                    if (!string.IsNullOrEmpty(background))
                    {
                        LogService.Info("get game icon : Name:" + game.Name + "  background:" + background);
                        cover.IconBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(background));
                        cover.IconBackground.Freeze();
                    }
                }
                else
                {
                    cover.IconBackground = new SolidColorBrush(Colors.Transparent);
                    cover.IconBackground.Freeze();
                    LogService.Info("get game icon failed: DisplayIcon path is null  Name:" + game.Name);
                }
            }

            if (!string.IsNullOrEmpty(gameCoverName))
            {
                string customGameCoverPath = string.Format("{0}\\{1}.png", CommonPaths.CustomGameCoverDirectory, gameCoverName);
                if (System.IO.File.Exists(customGameCoverPath))
                {
                    cover.CoverType = GameCoverTypes.CustomCover;
                    cover.CustomCover = customGameCoverPath;
                    return cover;
                }

                var gameName = game.Name;
                var match = string.Empty;
                if (!string.IsNullOrEmpty(gameName))
                {
                    var invalidFileNameChars = Path.GetInvalidFileNameChars();
                    foreach (var character in invalidFileNameChars)
                    {
                        // For example "Foo: Bar?" becomes "Foo Bar", since the colon and question
                        // mark are invalid file-name characters.
                        gameName = gameName.Replace(character.ToString(), string.Empty);
                    }
                    // Older custom covers were saved under the game name with invalid characters
                    // removed; a match is moved to the GUID-based name so it is found directly
                    // next time.
                    match = string.Format("{0}\\{1}.png", CommonPaths.CustomGameCoverDirectory, gameName);
                }

                // With an empty name match stays empty, and File.Exists returns false for it, so
                // the legacy step is skipped.
                if (System.IO.File.Exists(match))
                {
                    try
                    {
                        // The GUID-named file was checked just above and does not exist, so the
                        // move has a free target; a failed move is logged and the default cover is
                        // tried next.
                        System.IO.File.Move(match, customGameCoverPath);
                        cover.CoverType = GameCoverTypes.CustomCover;
                        cover.CustomCover = customGameCoverPath;
                        return cover;
                    }
                    catch (Exception e)
                    {

                        LogService.Error("oldCustomCoverPath copy failed" + e.Message + e.StackTrace);
                    }
                }

                var defaultCoverPath = string.Format("{0}\\{1}.png", CommonPaths.DefaultGameCoverDirectory, gameCoverName);
                if (File.Exists(defaultCoverPath))
                {
                    cover.CoverType = GameCoverTypes.DefaultCover;
                    cover.DefaultCover = defaultCoverPath;
                    return cover;
                }
            }

            // Icon is the fallback even when no icon file was found; Icon and IconBackground then
            // stay unset.
            cover.CoverType = GameCoverTypes.Icon;
            return cover;
        }

        private async Task RemoveGame(Game game)
        {
            if (this.GameManager == null)
            {
                string errorMessage = "RemoveGame failed : game manager client does not init successfully " + $"GameName:{ game.Name }";
                LogService.Error(errorMessage);
                throw new Exception(errorMessage);
            }

            // When no signature is cached this only logs and carries on, so the lookup below
            // throws and that exception is logged by the catch.
            GameSignature gameSignature = this.GetCachedGameSignature(game);
            if (gameSignature == null)
            {
                LogService.Error("RemoveGame Failed: the target does not exist " + $"GameName:{ game.Name }");
            }
            try
            {
                // The local list is fetched fresh from the manager and compared by entry GUID; a
                // null list throws here and the catch logs it.
                var localGameList = GameManager.GetLocalGameList();
                // Games from the local scan list cannot be taken out of the user list, so they are
                // hidden instead; only user-list entries are removed outright.
                var isLocalGame = localGameList.FirstOrDefault((g) => g.EntryGUID.Equals(gameSignature.EntryGUID)) != null;
                if (!isLocalGame)
                {
                    var e = this.GameManager.RemoveGameInUserGameList(gameSignature);
                    if (e != GameScannerErrorCode.Success)
                    {
                        throw new Exception(e.ToString());
                    }
                }
                else
                {
                    // Going through the public method publishes GameHidedEvent and refreshes the
                    // monitor, as a manual hide would.
                    await this.ModifyGameHiddenState(game, true);
                }
            }
            catch (Exception ex)
            {
                LogService.Error("RemoveGame failed : GameName:" + game.Name + ex.Message);
            }
        }

        /// <summary>
        /// Signature lookup by the game's GUID; a null game or a GUID without a signature gives
        /// null.
        /// </summary>
        private GameSignature GetCachedGameSignature(Game game)
        {
            if (game == null)
            {
                return null;
            }

            lock (this.gameSignatureInitSyncObj)
            {
                return this.gameSignatures.FirstOrDefault((g) => g.EntryGUID.Equals(game.ID.GameGUID));
            }

        }

        /// <summary>
        /// Used by the list diff to test whether an incoming signature is already cached, taking
        /// the signature lock once per call.
        /// </summary>
        private GameSignature GetCachedGameSignature(GameSignature game)
        {
            lock (this.gameSignatureInitSyncObj)
            {
                return this.gameSignatures.FirstOrDefault((g) => g.EntryGUID.Equals(game.EntryGUID));
            }
        }

        /// <summary>
        /// GUID lookup from a signature, used by the manager event handlers. A null signature
        /// throws inside the lambda as soon as the list has any game.
        /// </summary>
        private Game GetCachedGame(GameSignature gameSignature)
        {
            lock (this.gamesInitSyncObj)
            {
                return this.games.FirstOrDefault((g) => g.ID.GameGUID.Equals(gameSignature.EntryGUID));
            }

        }

        /// <summary>
        /// Matches with GameID.Equals rather than on GameGUID alone, unlike the other lookups.
        /// </summary>
        private Game GetCachedGame(Game target)
        {
            if (target == null)
            {
                return null;
            }
            lock (this.gamesInitSyncObj)
            {
                return this.games.FirstOrDefault((g) => g.ID.Equals(target.ID));
            }
        }

        /// <summary>
        /// entryID must be the GUID's default string form, since the comparison is an exact string
        /// match.
        /// </summary>
        private Game GetCachedGame(string entryID)
        {
            lock (this.gamesInitSyncObj)
            {
                return this.games.FirstOrDefault((g) => g.ID.GameGUID.ToString().Equals(entryID));
            }
        }

        /// <summary>
        /// Exact, case-sensitive name comparison; games with an empty name never match, and the
        /// first match wins when names repeat.
        /// </summary>
        private Game GetCachedGameByName(string name)
        {
            lock (this.gamesInitSyncObj)
            {
                return this.games.FirstOrDefault((g) => !string.IsNullOrEmpty(g.Name) && g.Name.Equals(name));
            }
        }

        /// <summary>
        /// Wraps the cached signature in a new GameInfo for each manager call; null means no
        /// signature, which every Modify method that calls this turns into an exception.
        /// </summary>
        private GameInfo GetGameInfo(Game game)
        {
            if (game == null)
            {
                return null;
            }

            GameSignature gameSignature = this.GetCachedGameSignature(game);
            if (gameSignature != null)
            {
                return new GameInfo(gameSignature);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a new Game from a signature, or refreshes the given one in place, from the
        /// signature plus the manager's stored settings, then queues the extended-info fetch. Any
        /// exception is logged and gives null, and when refreshing in place, fields set before the
        /// failure keep their new values.
        /// </summary>
        private Game GenerateGame(GameSignature gameSignature, Game game = null)
        {
            try
            {
                if (this.GameManager == null)
                {
                    LogService.Error("Generate game failed : Game manager client does not init successfully " + $"GameName:{ gameSignature.DisplayName }");
                    return null;
                }

                GameInfo gameInfo = new GameInfo(gameSignature);

                // IsNullOrEmptyInfo is decided by GameInfo; an empty result stops here before any
                // field of the game is touched.
                if (gameInfo.IsNullOrEmptyInfo())
                {
                    LogService.Error("Generate game failed : can't get game info " + $"GameName:{ gameSignature.DisplayName }");
                    return null;
                }

                // Only a new game gets its ID, name, platform and overlay support from the
                // signature here.
                if (game == null)
                {
                    game = new Game()
                    {
                        ID = new GameID() { GameGUID = gameSignature.EntryGUID },
                        Name = gameSignature.DisplayName ?? string.Empty,
                        Platform = GameServiceUtility.ToPlatform(gameSignature.SourceEx),
                        OverlaySupported = gameSignature.OverlayEnabled
                    };

                }

                if (!string.IsNullOrEmpty(gameSignature.LaunchExe))
                {
                    game.LaunchPath = gameSignature.LaunchExe;
                }
                else
                {
                    // Without a launch exe, the first non-empty part of the '|'-separated launch
                    // helper becomes the launch path; UPlay games fall back to their launch URL.
                    List<string> launchHelpers = new List<string>((gameSignature.LaunchHelper ?? string.Empty).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
                    // For example a helper of "|a.exe|b.exe" splits into a.exe and b.exe, and
                    // a.exe is used. With no exe, no helper and a platform other than Uplay,
                    // LaunchPath keeps its previous value.
                    if (launchHelpers.Count > 0)
                    {
                        game.LaunchPath = launchHelpers[0];
                    }
                    else if (game.Platform == GamePlatforms.Uplay)
                    {
                        game.LaunchPath = gameSignature.LaunchUrl;
                    }
                }
                game.LaunchUrl = gameSignature.LaunchUrl;

                if (!string.IsNullOrEmpty(gameSignature.DefaultExe32) && !string.IsNullOrEmpty(gameSignature.DefaultExe64))
                {
                    // Both 32- and 64-bit exe names are resolved against the launch path's folder;
                    // a launch path still unset here throws, and GenerateGame then logs and
                    // returns null.
                    FileInfo fi = new FileInfo(game.LaunchPath);
                    DirectoryInfo di = fi.Directory;
                    // With LaunchPath C:\G\run.exe and names x86.exe and x64.exe this gives
                    // C:\G\x86.exe and C:\G\x64.exe. When either name is missing, MonitorEXEStr
                    // keeps its previous value.
                    game.MonitorEXEStr = new string[] { di + "\\" + gameSignature.DefaultExe32, di + "\\" + gameSignature.DefaultExe64 };
                }

                // The per-user settings stored by the manager for this entry supply params, play
                // time, favorite, hidden, overlay, alias and working folder.
                var gameSettings = this.GameManager.GetGameSettings(gameInfo);

                game.LaunchParams = gameSettings.ATT_UserLaunchParams ?? string.Empty;
                // The stored play time is in seconds, so a value of 90 gives a TimeSpan of 1
                // minute 30 seconds.
                game.TotalPlayedTime = new TimeSpan(0, 0, gameSettings.ATT_UserTotalPlayedTime);
                // Last played time is taken only after more than 5 seconds of total play time.
                if (game.TotalPlayedTime.TotalSeconds > 5)
                {
                    game.LastPlayedTime = gameSettings.ATT_UserLastInteractTime;
                }

                game.IsFavorited = gameSettings.ATT_IsFavorite;
                game.IsHidden = gameSettings.ATT_IsHidden;
                // Overlay state is read for AppName.NAME_2, the same name used to create the
                // client and register the user ID.
                game.IsOverlayON = gameSettings.GetIsOverlayOn(AppName.NAME_2);
                LogService.Info($"Generate game :{gameSignature.DisplayName},overlay on: {game.IsOverlayON.ToString()}");

                game.NickName = gameSettings.ATT_DisplayAlias ?? string.Empty;
                string workPath = gameSettings.ATT_WorkingDirectory ?? string.Empty;
                if (!string.IsNullOrEmpty(workPath))
                {
                    // A folder the user set wins and is used as it is for both fields.
                    game.WorkDirectory = workPath;
                    game.MonitorWorkPath = workPath;
                }
                else
                {
                    // On a 64-bit OS the plain default folder fields are used, otherwise the
                    // 32-bit ones; nulls become empty strings so the checks below are safe.
                    string defaultFolderExe = Environment.Is64BitOperatingSystem ? gameSignature.DefaultFolderExe : gameSignature.DefaultFolderExe32;
                    defaultFolderExe = defaultFolderExe ?? string.Empty;
                    string defaultFolder = Environment.Is64BitOperatingSystem ? gameSignature.DefaultFolder : gameSignature.DefaultFolder32;
                    defaultFolder = defaultFolder ?? string.Empty;

                    if (string.IsNullOrEmpty(gameSignature.LaunchExe))
                    {
                        if (!string.IsNullOrEmpty(defaultFolderExe))
                        {
                            // A default-folder value ending in .exe is monitored as a file; any
                            // other value is treated as a folder and given a trailing backslash so
                            // it matches as a path prefix.
                            if (Path.GetExtension(defaultFolderExe.ToLower()) == ".exe")
                            {
                                game.MonitorWorkPath = defaultFolderExe;
                            }
                            else
                            {
                                // So "D:\Games\X" becomes "D:\Games\X\", while "D:\Games\X\" is
                                // kept as it is.
                                if (defaultFolderExe.Last() != '\\')
                                {
                                    game.MonitorWorkPath = defaultFolderExe + "\\";
                                }
                                else
                                {
                                    game.MonitorWorkPath = defaultFolderExe;
                                }
                            }
                            // WorkDirectory stays empty in this case; only the monitor path gets
                            // the default folder value.
                            game.WorkDirectory = string.Empty;
                        }
                        else if (!string.IsNullOrEmpty(defaultFolder))
                        {
                            // For a folder that starts with an environment variable, the monitor
                            // path keeps only the part from the first backslash on, for example
                            // "%USERPROFILE%\Games\X" gives "\Games\X", while the work directory
                            // gets the expanded path.
                            if (defaultFolder.First() == '%')
                            {
                                //%USERPROFILE% use monitor workpath
                                game.MonitorWorkPath = defaultFolder.Remove(0, defaultFolder.IndexOf('\\'));
                            }
                            else
                            {
                                game.MonitorWorkPath = defaultFolder;
                            }

                            game.WorkDirectory = Environment.ExpandEnvironmentVariables(defaultFolder);
                        }
                        else
                        {
                            game.MonitorWorkPath = string.Empty;
                            game.WorkDirectory = string.Empty;
                        }
                    }
                    else
                    {
                        // For example LaunchExe C:\G\run.exe gives C:\G for both fields.
                        game.WorkDirectory = Path.GetDirectoryName(gameSignature.LaunchExe);
                        game.MonitorWorkPath = game.WorkDirectory;
                    }
                }

                // Extended info is fetched on the single-threaded cover factory; if none comes
                // back, a default cover is looked for through the deals service instead.
                coverDownloadTaskFactory.StartNew(async () =>
                {
                    var info = await this.GameManager.DownloadExtendedGameInfoAsync(gameSignature.EntryGUID.ToString());
                    if (info != null)
                    {
                        SetExtendedInfo(info);
                    }
                    else
                    {
                        StartDownloadDefaultCoverFromMaxine(game);
                    }

                    LogService.Info($"start download extendedGame info: Guid:{gameSignature.EntryGUID.ToString()},Name: {gameSignature.DisplayName}");
                });

                return game;
            }
            catch (Exception e)
            {
                LogService.Error("Generate Game failed:  " + $"GameName:{ gameSignature.DisplayName }" + e.Message + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// The entry GUID string is used as the cover file name after invalid file-name characters
        /// are removed; an empty input gives "default".
        /// </summary>
        public static String GenerateGameCoverName(string gameName)
        {
            if (string.IsNullOrEmpty(gameName))
            {
                return "default";
            }
            var invalidFileNameChars = Path.GetInvalidFileNameChars();
            foreach (var character in invalidFileNameChars)
            {
                gameName = gameName.Replace(character.ToString(), string.Empty);
            }
            return gameName;
        }

        /// <summary>
        /// Called after the game has left both caches, so the background refresh sends the monitor
        /// a list without it; the stored FPS background for its GUID is removed before subscribers
        /// are told.
        /// </summary>
        private void RaiseGameDeletedEvent(Game game)
        {
            Task.Run(() =>
            {
                this.gameMonitorService.SetMonitorGames(this.GetGames().ToList());
                NotityGamecater();
            });

            var gameDeleted = EventService.GetEvent<GameDeletedEvent>();
            this.RemoveFpsBackground(game.ID.GameGUID.ToString());
            if (gameDeleted != null)
            {
                gameDeleted.Publish(game.Clone());
            }
        }

        /// <summary>
        /// Publishes a clone of the caller's game together with the error text, since a failed add
        /// has no cached game.
        /// </summary>
        private void RaiseGameAddFailedEvent(Game game, string errorMessage)
        {
            var gameAddFailed = EventService.GetEvent<GameAddFailedEvent>();
            if (gameAddFailed != null)
            {
                GameAddFailedInfo gameAddInfo = new GameAddFailedInfo()
                {
                    Game = game.Clone(),
                    ErrorMessage = errorMessage
                };
                gameAddFailed.Publish(gameAddInfo);
            }
        }

        /// <summary>
        /// GetGames skips hidden games, so this refresh takes the just-hidden game out of the
        /// monitor's list.
        /// </summary>
        private void RaiseGameHidedEvent(Game game)
        {
            Task.Run(() =>
            {
                this.gameMonitorService.SetMonitorGames(this.GetGames().ToList());
                NotityGamecater();
            });

            var gameHided = EventService.GetEvent<GameHidedEvent>();
            if (gameHided != null)
            {
                gameHided.Publish(game.Clone());
            }
        }

        /// <summary>
        /// Published with a null payload; subscribers learn only that a scan ended and read the
        /// games through GetGames.
        /// </summary>
        private void RaiseGameScanFinishedEvent()
        {
            var gameScanFinished = EventService.GetEvent<GameScanFinishedEvent>();
            if (gameScanFinished != null)
            {
                gameScanFinished.Publish(null);
            }
        }

        private void RaiseGameScanStartedEvent()
        {
            var gameScanStarted = EventService.GetEvent<GameScanStartedEvent>();
            if (gameScanStarted != null)
            {
                gameScanStarted.Publish(null);
            }
        }


        /// <summary>
        /// notify subscribers the service is initialized
        /// </summary>
        private void RaiseGameServiceInitializedEvent()
        {
            EventService.GetEvent<GameServiceInitializedEvent>()?.Publish(null);
        }
        /// <summary>
        /// notify subscribers the game's state is changed
        /// </summary>
        /// <param name="game">changed game</param>
        /// <param name="propertyName">changed property's name</param>
        private void RaiseGameSettingChangedEvent(Game game, string propertyName)
        {
            // Every setting change goes out as a clone plus the changed property's name, which is
            // all subscribers have to tell changes apart.
            var gameSettingChanged = EventService.GetEvent<GameSettingChangedEvent>();
            if (gameSettingChanged != null)
            {
                gameSettingChanged.Publish(new GameSettingChangedEventArgs(game.Clone(), propertyName));
            }
        }

        private void RaiseNewGameFoundEvent(Game game)
        {
            if (game.IsHidden)
                return;
            var gameFoundEvent = EventService.GetEvent<GameFoundEvent>();

            LogService.Info("game found:" + game.Name);

            if (gameFoundEvent != null)
            {
                gameFoundEvent.Publish(game.Clone());
            }
        }

        /// <summary>
        /// Driven by the monitor's start callback, separately from GameStartedFromGMSEvent, which
        /// comes from the manager's own start notification.
        /// </summary>
        private void RaiseGameStartedEvent(Game game)
        {
            var gameStarted = EventService.GetEvent<GameStartedEvent>();
            if (gameStarted != null)
            {
                gameStarted.Publish(game.Clone());
            }
        }

        /// <summary>
        /// Driven by the monitor's end callback, separately from GameEndedFromGMSEvent published by
        /// the manager handlers.
        /// </summary>
        private void RaiseGameEndedEvent(Game game)
        {
            var gameEnded = EventService.GetEvent<GameEndedEvent>();
            if (gameEnded != null)
            {
                gameEnded.Publish(game.Clone());
            }
        }

        /// <summary>
        /// Maps manager signature property names to the game property names used in change events.
        /// For example "LaunchHelper" maps to the launch path name, and any name not listed maps to
        /// an empty string, which the update handlers skip.
        /// </summary>
        private string GetGamePropertyName(string signaturePropertyName)
        {
            switch (signaturePropertyName)
            {
                case "DisplayName":
                    return MelraZo.Interfaces.Games.Models.Game.NamePropertyName;
                case "EntryGUID":
                    return MelraZo.Interfaces.Games.Models.Game.IDPropertyName;
                case "LaunchUrl":
                case "LaunchHelper":
                case "LaunchExe":
                    return Interfaces.Games.Models.Game.LaunchPathPropertyName;
                case "OverlayEnabled":
                    return Interfaces.Games.Models.Game.OverlaySupportedPropertyName;
                case "PlatForm":
                    return Interfaces.Games.Models.Game.PlatformPropertyName;
                case "GameIcon":
                    return Interfaces.Games.Models.Game.CoverPropertyName;
                case "LastInteractTime":
                    return Interfaces.Games.Models.Game.LastPlayedTimePropertyName;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Update one game's info
        /// </summary>
        /// <param name="gs"></param>
        /// <returns>updated game</returns>
        private Game UpdateGame(GameSignature gs)
        {
            Game game = this.GetCachedGame(gs);
            if (game != null)
            {
                // GenerateGame fills the cached instance in place when given one, so its return
                // value matters only as a success check.
                if (this.GenerateGame(gs, game) != null && game != null)
                {
                    GameSignature gameSignature = this.GetCachedGameSignature(game);

                    return game;
                }
                else
                {
                    return null;
                }
            }

            return null;
        }

        private void CompareWithOldList(List<GameSignature> newlist)
        {
            try
            {
                List<GameSignature> addedLst = new List<GameSignature>();
                List<GameSignature> deletedLst = new List<GameSignature>();
                // New entries are found by GUID against the cached signatures; cached signatures
                // missing from the new list are treated as deleted.
                foreach (var newItem in newlist)
                {
                    // A GUID that appears twice in newlist is listed twice here, but the second
                    // AddGameToCacheList finds it already cached and does nothing.
                    if (GetCachedGameSignature(newItem) == null)
                    {
                        addedLst.Add(newItem);
                    }
                }

                lock (this.gameSignatureInitSyncObj)
                {
                    foreach (var oldItem in gameSignatures)
                    {
                        if (newlist.FirstOrDefault(g => g.EntryGUID.Equals(oldItem.EntryGUID)) == null)
                        {
                            deletedLst.Add(oldItem);
                        }
                    }
                }

                // Additions are applied before deletions, and the monitor is refreshed only once
                // afterwards and only when something changed.
                foreach (var added in addedLst)
                {
                    this.AddGameToCacheList(added);
                }

                foreach (var deleted in deletedLst)
                {
                    // A deleted signature without a matching game is left in place, so a game and
                    // its signature are only ever removed together.
                    var exist = GetCachedGame(deleted);
                    var existSignature = GetCachedGameSignature(deleted);
                    if (exist != null && existSignature != null)
                    {
                        lock (this.gamesInitSyncObj)
                        {
                            this.games.Remove(exist);
                        }
                        lock (this.gameSignatureInitSyncObj)
                        {
                            this.gameSignatures.Remove(existSignature);
                        }

                        this.RaiseGameDeletedEvent(exist);
                    }
                }

                if (addedLst.Count != 0 || deletedLst.Count != 0)
                {
                    Task.Run(() =>
                    {
                        this.gameMonitorService.SetMonitorGames(this.GetGames().ToList());
                        NotityGamecater();
                    });
                }
            }
            catch (Exception ex)
            {
                // A failure partway keeps the changes already made, and the monitor refresh below
                // is then skipped.
                LogService.Error("CompareWithOldList failed :" + ex.Message + ex.StackTrace);
            }
        }

        private async Task DownloadCover(string target, string source)
        {
            WebClient webClient = new WebClient();
            // The file is downloaded to a .tmp file and copied into place, replacing an older
            // cover, only when the download finishes, so an interrupted download never leaves a
            // partial cover under the final name.
            string tempPath = target + ".tmp";
            try
            {
                if (File.Exists(tempPath))
                {
                    try
                    {
                        File.Delete(tempPath);
                    }
                    catch
                    {
                    }
                }

                // A source that is not a valid URI, or a failed request, throws here; the finally
                // block still removes the temporary file before the exception reaches
                // DownloadDefaultCover.
                await webClient.DownloadFileTaskAsync(source, tempPath);
                if (File.Exists(tempPath))
                {
                    File.Copy(tempPath, target, true);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // The .tmp file, copied over the target or left after a failure, is deleted
                // here while any exception still propagates.
                if (File.Exists(tempPath))
                {
                    try
                    {
                        File.Delete(tempPath);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// This is async void, so callers cannot await it; all failures have to be caught and
        /// logged here.
        /// </summary>
        private async void DownloadDefaultCover(Game game, string source, bool isForce = false)
        {
            try
            {
                string gameCoverName = GenerateGameCoverName(game.ID.GameGUID.ToString());
                string defaultCoverPath = string.Format("{0}\\{1}.png", CommonPaths.DefaultGameCoverDirectory, gameCoverName);
                // An existing default cover is kept unless isForce is set, as it is when the
                // manager reports that fresh extended info was downloaded.
                if (File.Exists(defaultCoverPath) && !isForce)
                {
                    return;
                }

                await this.DownloadCover(defaultCoverPath, source);

                // The game is looked up again after the await because the cache may have changed
                // during the download; a game that was removed keeps the file on disk but gets no
                // update.
                Game cachedGame = GetCachedGame(game);
                // A downloaded default cover never replaces a custom cover; it is only recorded as
                // the default path and type when no custom cover is set.
                if (cachedGame != null && cachedGame.Cover.CoverType != GameCoverTypes.CustomCover)
                {
                    cachedGame.Cover.DefaultCover = defaultCoverPath;
                    cachedGame.Cover.CoverType = GameCoverTypes.DefaultCover;
                    this.RaiseGameSettingChangedEvent(cachedGame, Game.CoverPropertyName);
                }
            }
            catch (Exception e)
            {
                LogService.Error($"Download cover failed :{source} {e.Message} {e.StackTrace}");
            }
        }

        #region dependence

        /// <summary>
        /// Optional import set in the constructor and possibly null. Its Status is checked before
        /// the cover lookups and the ownership update, which need it initialized.
        /// </summary>
        private IDealsService dealsService;

        #endregion

        /// <summary>
        /// Init's result only decides whether the callbacks are attached; on failure the monitor
        /// object is still kept and used by the other methods.
        /// </summary>
        private void InitGameMonitorService()
        {
            this.gameMonitorService = new GameMonitorService();
            if (this.gameMonitorService.Init())
            {
                this.gameMonitorService.OnGameEnded += GameMonitorService_OnGameEnded;
                this.gameMonitorService.OnGameStarted += GameMonitorService_OnGameStarted;
                this.gameMonitorService.OnGameDataSavedEnded += GameMonitorService_OnGameDataSavedEnded;
            }
            else
            {
                LogService.Error("Init GameMonitor failed");
            }
        }


        private void StartDownloadDefaultCoverFromMaxine(Game game)
        {
            // If the deals service is not ready, this only subscribes to its status change;
            // OnDealsServiceStatusChanged later retries for every game without a default cover.
            if (this.dealsService == null || this.dealsService.Status != DealsServiceStatuses.Initialized)
            {
                // Subscribe deals service initializing event. Once the initialization is done, handle the event to download the default covers.
                this.SubscribeDealServiceInitializedEvent();
                return;
            }

            string gameCoverName = GenerateGameCoverName(game.ID.GameGUID.ToString());

            string defaultCoverPath = string.Format("{0}\\{1}.png", CommonPaths.DefaultGameCoverDirectory, gameCoverName);
            // Uses the same GUID-based file name as DownloadDefaultCover, so games that already
            // have a default cover are skipped before any lookup.
            if (File.Exists(defaultCoverPath))
            {
                return;
            }

            // The lookup is queued on the cover factory. DownloadDefaultCover is async void and
            // not awaited, so the download itself goes on after the queued lambda has returned.
            this.coverDownloadTaskFactory.StartNew(async () =>
            {
                try
                {
                    if (this.dealsService != null)
                    {
                        Interfaces.Deals.Modes.Game gameInPuPu = await dealsService.GetGameByNameAsync(game.Name);
                        // Only the Big cover URL is used; a game the deals service does not know
                        // keeps its current cover.
                        if (gameInPuPu != null && !string.IsNullOrEmpty(gameInPuPu.Cover.Big))
                        {
                            DownloadDefaultCover(game, gameInPuPu.Cover.Big);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error("get game from deals failed:" + ex.Message + ex.StackTrace);
                }
            });
        }

        /// <summary>
        /// Updates gamepad support and then starts a default cover download. The game is found by
        /// GUID string, so info for a game that is not cached is dropped.
        /// </summary>
        private void SetExtendedInfo(ExtendedGameInfo info, bool isForceToUpdateCover = false)
        {
            LogService.Info("game extend info got : " + info.CoverArt + info.GameTitle);

            var game = this.GetCachedGame(info.EntryGUID.ToString());
            if (game != null)
            {
                // Update gamepad support property.
                game.GamepadSupported = info.GamepadSupport;
                // This change event is raised on every call, even when GamepadSupported already
                // had that value.
                this.RaiseGameSettingChangedEvent(game, Game.GamepadSupportedPropertyName);

                String coverPath = info.CoverArt;
                // CoverArt is preferred and CoverArtMaxine is the fallback; when neither is set
                // the deals service is asked for a cover.
                if (string.IsNullOrEmpty(coverPath))
                {
                    coverPath = info.CoverArtMaxine;
                }

                if (!string.IsNullOrEmpty(coverPath))
                {
                    try
                    {
                        // Cover downloads share a factory limited to one concurrent task, so
                        // covers are fetched one at a time.
                        this.coverDownloadTaskFactory.StartNew(() =>
                        {
                            this.DownloadDefaultCover(game, coverPath, isForceToUpdateCover);
                        });
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("get game cover failed:" + info.CoverArt + ex.Message + ex.StackTrace);
                    }
                }
                else
                {
                    this.StartDownloadDefaultCoverFromMaxine(game);
                }
            }
        }


        #region events handler


        /// <summary>
        /// Publishes GameEndedFromGMSEvent for a cached game; it leaves IsRunning alone, which only
        /// the monitor callbacks and ModifyGameIsRunningState set.
        /// </summary>
        private void GameManager_GameStoppedEvent(object sender, GameSignatureEventArgs e)
        {
            if (e.GameSignature != null)
            {
                LogService.Info($"GameManager_GameStoppedEvent: {e.GameSignature.DisplayName}");
            }

            Game game = this.GetCachedGame(e.GameSignature);
            if (game != null)
            {
                // Notify game end event.
                var gameEndedFromGMSEvent = EventService.GetEvent<GameEndedFromGMSEvent>();
                gameEndedFromGMSEvent?.Publish(game.Clone());
            }
            else
            {
                LogService.Info($"GameManager_GameStoppedEvent failed, game not found in my game list: {e.GameSignature.DisplayName}");
            }
        }

        /// <summary>
        /// Mirror of the stopped handler, publishing GameStartedFromGMSEvent for a cached game.
        /// </summary>
        private void GameManager_GameStartedEvent(object sender, GameSignatureEventArgs e)
        {
            if (e.GameSignature != null)
            {
                LogService.Info($"GameManager_GameStartedEvent: {e.GameSignature.DisplayName}");
            }

            Game game = this.GetCachedGame(e.GameSignature);
            if (game != null)
            {
                // Notify game start event.
                var gameStartedFromGMSEvent = EventService.GetEvent<GameStartedFromGMSEvent>();
                gameStartedFromGMSEvent?.Publish(game.Clone());
            }
            else
            {
                LogService.Info($"GameManager_GameStartedEvent failed, game not found in my game list: {e.GameSignature.DisplayName}");
            }
        }

        /// <summary>
        /// Launcher stop is reported through the same GameEndedFromGMSEvent as an ordinary game
        /// stop; a null signature is ignored.
        /// </summary>
        private void GameManager_LeagueOfLegendsLauncherStoppedEvent(object sender, GameSignatureWithPathEventArgs e)
        {
            if (e.GameSignatureWithPath.signature == null)
            {
                return;
            }

            LogService.Info($"GameManager_LeagueOfLegendsLauncherStoppedEvent: {e.GameSignatureWithPath.signature.DisplayName}");

            Game game = this.GetCachedGame(e.GameSignatureWithPath.signature);
            if (game != null)
            {
                // Notify game end event.
                var gameEndedFromGMSEvent = EventService.GetEvent<GameEndedFromGMSEvent>();
                gameEndedFromGMSEvent?.Publish(game.Clone());
            }
            else
            {
                LogService.Info($"GameManager_LeagueOfLegendsLauncherStoppedEvent failed, game not found in my game list: {e.GameSignatureWithPath.signature.DisplayName}");
            }
        }

        /// <summary>
        /// Launcher start is reported through the same GameStartedFromGMSEvent as an ordinary game
        /// start; a null signature is ignored.
        /// </summary>
        private void GameManager_LeagueOfLegendsLauncherStartedEvent(object sender, GameSignatureWithPathEventArgs e)
        {
            if (e.GameSignatureWithPath.signature == null)
            {
                return;
            }

            LogService.Info($"GameManager_LeagueOfLegendsLauncherStartedEvent: {e.GameSignatureWithPath.signature.DisplayName}");

            Game game = this.GetCachedGame(e.GameSignatureWithPath.signature);
            if (game != null)
            {
                // Notify game start event.
                var gameStartedFromGMSEvent = EventService.GetEvent<GameStartedFromGMSEvent>();
                gameStartedFromGMSEvent?.Publish(game.Clone());
            }
            else
            {
                LogService.Info($"GameManager_LeagueOfLegendsLauncherStartedEvent failed, game not found in my game list: {e.GameSignatureWithPath.signature.DisplayName}");
            }
        }

        /// <summary>
        /// Same handling as the launcher handlers, for events that carry a process id instead of a
        /// path.
        /// </summary>
        private void GameManager_LeagueOfLegendsStoppedEvent(object sender, GameSignatureWithPidEventArgs e)
        {
            if (e.GameSignatureWithPid.signature == null)
            {
                return;
            }

            LogService.Info($"GameManager_LeagueOfLegendsStoppedEvent: {e.GameSignatureWithPid.signature.DisplayName}");

            Game game = this.GetCachedGame(e.GameSignatureWithPid.signature);
            if (game != null)
            {
                // Notify game end event.
                var gameEndedFromGMSEvent = EventService.GetEvent<GameEndedFromGMSEvent>();
                gameEndedFromGMSEvent?.Publish(game.Clone());
            }
            else
            {
                LogService.Info($"GameManager_LeagueOfLegendsStoppedEvent failed, game not found in my game list: {e.GameSignatureWithPid.signature.DisplayName}");
            }
        }

        private void GameManager_LeagueOfLegendsStartedEvent(object sender, GameSignatureWithPidEventArgs e)
        {
            if (e.GameSignatureWithPid.signature == null)
            {
                return;
            }

            LogService.Info($"GameManager_LeagueOfLegendsStartedEvent: {e.GameSignatureWithPid.signature.DisplayName}");

            Game game = this.GetCachedGame(e.GameSignatureWithPid.signature);
            if (game != null)
            {
                // Notify game start event.
                var gameStartedFromGMSEvent = EventService.GetEvent<GameStartedFromGMSEvent>();
                gameStartedFromGMSEvent?.Publish(game.Clone());
            }
            else
            {
                LogService.Info($"GameManager_LeagueOfLegendsStartedEvent failed, game not found in my game list: {e.GameSignatureWithPid.signature.DisplayName}");
            }
        }

        private void GameManager_LocalGameSignatureUpdatedEvent(object sender, GameSignatureUpdatedEventArgs e)
        {
            LogService.Info("GameManager_LocalGameSignatureUpdatedEvent");

            // Only signature properties that map to a game property trigger an update; others give
            // an empty name and are dropped.
            string propertyName = this.GetGamePropertyName(e.PropertyName);
            if (!string.IsNullOrEmpty(propertyName))
            {
                // UpdateGame refreshes the cached game in place from the signature in the event;
                // the cached signature object itself is not replaced.
                Game updatedGame = this.UpdateGame(e.GameSignature);
                if (updatedGame != null)
                {
                    this.RaiseGameSettingChangedEvent(updatedGame, propertyName);
                }
            }
        }

        /// <summary>
        /// Handled in the same way as the local signature update.
        /// </summary>
        private void GameManager_UserGameSignatureUpdatedEvent(object sender, GameSignatureUpdatedEventArgs e)
        {
            LogService.Info("GameManager_UserGameSignatureUpdatedEvent");

            string propertyName = this.GetGamePropertyName(e.PropertyName);
            if (!string.IsNullOrEmpty(propertyName))
            {
                Game updatedGame = this.UpdateGame(e.GameSignature);
                if (updatedGame != null)
                {
                    this.RaiseGameSettingChangedEvent(updatedGame, propertyName);
                }
            }
        }

        private void GameManager_UserGameListXmlUpdatedEvent(object sender, GameSignaturesWithUserIdEventArgs e)
        {
            LogService.Info("GameManager_UserGameListXmlUpdatedEvent");

            try
            {
                // Updates for another user's list are ignored, since only the current user's games
                // are cached.
                if (e.UserId.Equals(this.currentUserUniqueId))
                {
                    // Both lists are read fresh from the manager rather than taken from the event
                    // arguments; a null user list makes the merge fail, and the catch below logs
                    // it.
                    List<GameSignature> userlist = this.GameManager.GetUserGameList();
                    List<GameSignature> localList = this.GameManager.GetLocalGameList();
                    if (localList != null)
                    {
                        foreach (GameSignature item in localList)
                        {
                            // The local list is appended to the user list, so CompareWithOldList
                            // sees both sources as one list; a missing local list adds nothing.
                            userlist.Add(item);
                        }
                    }

                    this.CompareWithOldList(userlist);
                }
            }
            catch (Exception ex)
            {
                LogService.Error("GameManager_UserGameListXmlUpdatedEvent error:" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same merge as the user-list handler, but null lists are tolerated and there is no user
        /// ID filter.
        /// </summary>
        private void GameManager_LocalGameListXmlUpdatedEvent(object sender, GameSignatureListEventArgs e)
        {
            LogService.Info("GameManager_LocalGameListXmlUpdatedEvent");

            try
            {
                List<GameSignature> localList = this.GameManager.GetLocalGameList();
                List<GameSignature> userList = this.GameManager.GetUserGameList();
                if (localList == null)
                {
                    localList = new List<GameSignature>();
                }

                if (userList != null)
                {
                    foreach (GameSignature gs in userList)
                    {
                        localList.Add(gs);
                    }
                }

                this.CompareWithOldList(localList);
            }
            catch (Exception ex)
            {
                LogService.Error("GameManager_LocalGameListXmlUpdatedEvent error" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// The cache was filled by GameFoundEvent during the scan, so this handler only clears
        /// isScanning, announces the end and pushes GetGames to the monitor.
        /// </summary>
        private void GameManager_GameScanFinishedEventEx(object sender, ScannedGameSignatureListEventArgs e)
        {
            LogService.Info("GameManager_GameScanFinishedEventEx");
            this.isScanning = false;


            LogService.Info("GameService: RaiseGameScanFinishedEvent with real scan");
            this.RaiseGameScanFinishedEvent();
            Task.Run(() =>
            {
                this.gameMonitorService.SetMonitorGames(this.GetGames().ToList());
                NotityGamecater();
            });
        }

        private void GameManager_GameManagerServiceStoppedEvent(object sender, EventArgs e)
        {

        }

        private void GameManager_GameManagerServiceStatusPollingEvent(object sender, GameManagerServiceStatusEventArgs e)
        {

        }

        /// <summary>
        /// This handler is async void, so a failing reload is caught and logged here instead of
        /// escaping to the manager client.
        /// </summary>
        private async void GameManager_GameManagerServiceStartedEvent(object sender, EventArgs e)
        {
            LogService.Info("GameManager_GameManagerServiceStartedEvent: ");
            try
            {
                if (!this.isScanning)
                {
                    // When the manager service starts, the list is reloaded without a real scan
                    // unless one is already running.
                    await this.StartScanGamesAsync(false);
                }
            }
            catch (Exception ex)
            {
                LogService.Error("GameManager_GameManagerServiceStoppedEvent : start scan" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Each game the scanner reports is cached and announced as it arrives; a GUID that is
        /// already cached is ignored.
        /// </summary>
        private void GameManager_GameFoundEvent(object sender, GameSignatureEventArgs e)
        {
            LogService.Info("GameManager_GameFoundEvent: " + e.GameSignature.DisplayName);
            this.AddGameToCacheList(e.GameSignature);
        }

        private void GameManager_NotifyExtendedGameInfoDownloadStatusEvent(object sender, GameInfoDownloadStatusNotificationEventArgs e)
        {
            try
            {
                LogService.Info($"ExtendedGameInfoDownloadStatus changed info: states:{e.Status.ToString()},Guid: {e.ExtendedGameInfo.EntryGUID.ToString()}");

                // Only successful downloads update the game, forcing the default cover to be
                // fetched again.
                if (e != null && e.Status == EgidDownloadStatus.DownloadSucceeded)
                {
                    if (e?.ExtendedGameInfo != null)
                    {
                        var guid = e.ExtendedGameInfo.EntryGUID;
                        SetExtendedInfo(e?.ExtendedGameInfo, true);
                    }
                }

            }
            catch
            {
                return;
            }
        }

        private async void GameMonitorService_OnGameStarted(object sender, string e)
        {
            // The monitor reports the process id; games the monitor cannot resolve are ignored,
            // and when the game is not cached the code below reads game.Name and throws inside
            // this async void handler.
            var runningGame = this.gameMonitorService.GetCuurentRunningGameByPid(e);
            if (runningGame == null)
            {
                return;
            }

            Game game = this.GetCachedGame(runningGame.ID.GameGUID.ToString());
            if (game != null)
            {
                LogService.Info($"Game start: name :{game.Name},isoverlay on :{game.IsOverlayON}");
                game.IsRunning = true;
                //Notify game running state changed.
                RaiseGameSettingChangedEvent(game, Game.IsRunningPropertyName);

                //Notify game started event.
                RaiseGameStartedEvent(game);
            }

            if (this.boostService != null)
            {
                var boostConfig = await this.boostService.GetBoostConfig();
                // Auto boost starts on game start only when no boost is already running.
                if (this.boostService.GetState() == TaskStates.Ready && boostConfig.IsAutoBoost)
                {
                    #region big data record
                    try
                    {
                        var boostStatus = EventService.GetEvent<BoosterStartBoostEvent>();
                        boostStatus?.Publish(new MelraZo.Interfaces.Booster.Event.BoostStartData()
                        {
                            Trigger = BoostActionTriggerSources.MainUI,
                            GameName = game.Name,
                            GameEntryID = game.ID.GameGUID
                        });
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("record boost Start error:" + ex.Message + ex.StackTrace);
                    }
                    #endregion

                    // The boost is told the same process id that the monitor reported for the
                    // started game.
                    this.boostService.SetVisualDeskGamePid(e);
                    await this.boostService.StartBoost(false, true);
                }
            }
        }

        private void GameMonitorService_OnGameDataSavedEnded(object sender, string e)
        {
            var game = this.GetCachedGame(e);
            if (game != null)
            {
                LogService.Info($"Game stop: name :{game.Name},isoverlay on :{game.IsOverlayON}");
                RaiseGameSettingChangedEvent(game, Game.LastPlayedTimePropertyName);
            }
        }

        /// <summary>
        /// Here e is a GUID string, unlike the process id that OnGameStarted receives.
        /// </summary>
        private async void GameMonitorService_OnGameEnded(object sender, string e)
        {
            Game game = this.GetCachedGame(e);
            if (game != null)
            {
                game.IsRunning = false;

                //Notify game running state changed.
                RaiseGameSettingChangedEvent(game, Game.IsRunningPropertyName);

                //Notify game ended event.
                RaiseGameEndedEvent(game);
            }

            if (this.boostService != null)
            {
                // Restore needs a boost that has reached Completed; a boost that is still ready or
                // running is left alone.
                var oldboostState = this.boostService.GetState();
                var boostConfig = await this.boostService.GetBoostConfig();
                if (oldboostState == TaskStates.Completed && boostConfig.IsAutoBoost)
                {
                    // The boost is restored only when the monitor reports no running game paths
                    // left, so closing one of two games keeps the boost on.
                    if (this.gameMonitorService != null && this.gameMonitorService.CurrentRunningGamePathLst != null
                        && this.gameMonitorService.CurrentRunningGamePathLst.Count > 0)
                    {
                        //still running
                        return;
                    }

                    #region big data record
                    try
                    {
                        var boostStatus = EventService.GetEvent<BoosterStartRestoreEvent>();
                        boostStatus?.Publish(BoostActionTriggerSources.MainUI);
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("record restore Start error:" + ex.Message + ex.StackTrace);
                    }
                    #endregion

                    await this.boostService.StartRestore();
                }
            }
        }

        #endregion

        #region dealsService's 

        private void SubscribeDealServiceInitializedEvent()
        {
            var dealsServiceStatusChangedEvent = EventService.GetEvent<Interfaces.Deals.Events.DealsServiceStatusChangedEvent>();
            // Contains is checked first so repeated cover-download failures do not add the handler
            // more than once.
            if (!dealsServiceStatusChangedEvent.Contains(this.OnDealsServiceStatusChanged))
            {
                dealsServiceStatusChangedEvent.Subscribe(this.OnDealsServiceStatusChanged);
            }
        }

        /// <summary>
        /// Undoes SubscribeDealServiceInitializedEvent, and only when the handler is currently
        /// subscribed.
        /// </summary>
        private void UnSubscribeDealServiceInitializedEvent()
        {
            var dealsServiceStatusChangedEvent = EventService.GetEvent<Interfaces.Deals.Events.DealsServiceStatusChangedEvent>();
            if (dealsServiceStatusChangedEvent.Contains(this.OnDealsServiceStatusChanged))
            {
                dealsServiceStatusChangedEvent.Unsubscribe(this.OnDealsServiceStatusChanged);
            }
        }

        /// <summary>
        /// Runs on every status change; each Initialized notice queues cover lookups for games
        /// whose DefaultCover is empty, and StartDownloadDefaultCoverFromMaxine itself skips games
        /// whose file already exists.
        /// </summary>
        private void OnDealsServiceStatusChanged(Interfaces.Deals.DealsServiceStatuses e)
        {
            if (e == Interfaces.Deals.DealsServiceStatuses.Initialized)
            {
                // Download covers for all the games.
                if (this.games != null)
                {
                    // The list is copied under its lock, as the scan and list updates add to it
                    // on other threads.
                    List<Game> tmpGameLst;
                    lock (this.gamesInitSyncObj)
                    {
                        tmpGameLst = this.games.ToList();
                    }
                    foreach (var game in tmpGameLst)
                    {
                        // If the default cover does not exist, download it from maxine.
                        if (string.IsNullOrEmpty(game.Cover.DefaultCover))
                        {
                            this.StartDownloadDefaultCoverFromMaxine(game);
                        }
                    }
                }
            }
        }
        #endregion

        #region dealsService's paidGame notifications:

        /// <summary>
        /// Subscribed once from the constructor and removed in Dispose; each notification fetches
        /// the whole paid list again.
        /// </summary>
        private void SubscribeDealsPaidGameLabelsChangedEvent()
        {
            EventService.GetEvent<Interfaces.Deals.Events.DealsPaidGameLabelsChangedEvent>().Subscribe(OnDealsPaidGameLabelsChanged);
        }

        private void UnSubscribeDealsPaidGameLabelsChangedEvent()
        {
            EventService.GetEvent<Interfaces.Deals.Events.DealsPaidGameLabelsChangedEvent>().Unsubscribe(OnDealsPaidGameLabelsChanged);
        }

        /// <summary>
        /// The payload is not read; GetZSilverLabel pulls the current list from the deals service
        /// itself.
        /// </summary>
        private void OnDealsPaidGameLabelsChanged(object e)
        {
            GetZSilverLabel();
        }

        #endregion

    }
}
