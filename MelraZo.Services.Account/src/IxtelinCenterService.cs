/*
 * Connects the application to an Ixtelin central client and a system tray menu that it builds: a
 * boost/restore command item, one item per game, balloon notifications, and the central client's
 * pages and feedback form. Initialize must run first: it creates the client, the menu with its
 * boost item and the network monitor, and only a successful run sets IsInitialized.
 * InitializeSystray then hands the finished menu to the client. Most public async methods run a
 * private Inner method on the thread pool, and failures surface as AccountSDKException through the
 * awaited task. Tray clicks, client exit requests and network changes are republished through
 * EventService, and _gameItems is the only state guarded by _lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;
using MelraZo.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using SystemTrayItem = Ixtelin.ActionService.SystemTrayItem;
using SystemTrayRoot = Ixtelin.ActionService.SystemTrayRoot;
using IxtelinCentralClient = Ixtelin.ActionService.IxtelinCentralClient;
using NetworkMonitor = Ixtelin.ActionService.NetworkMonitor;
using Ixtelin.ActionService;
using Ixtelin.Toolkit.Language;
using Ixtelin.Language;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Shared creation policy makes MEF hand out one instance per container, so every importer
    /// works with the same client and tray menu.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IIxtelinCenterService))]
    public class IxtelinCenterService : IIxtelinCenterService, IDisposable
    {
        private IxtelinCentralClient _client;
        private SystemTrayRoot _sysMenu;
        private SystemTrayItem _boostItem;
        private Dispatcher _dispatcher;
        private NetworkMonitor _networkMonitor;
        /// <summary>
        /// Maps each tray item to the game it shows, so a click can be traced back to its game;
        /// every access is made while holding _lock.
        /// </summary>
        private Dictionary<SystemTrayItem, SystrayGame> _gameItems = new Dictionary<SystemTrayItem, SystrayGame>();
        /// <summary>
        /// Set only at the end of a successful Initialize; CheckInitialized reads it to guard the
        /// page and feedback calls.
        /// </summary>
        private bool _isInitialized = false;
        private bool _isNetworkUp;
        /// <summary>
        /// Guards _gameItems only; the other fields are read once into locals, so a field nulled by
        /// DisposeInner between the null check and the use cannot fault.
        /// </summary>
        private object _lock = new object();

        public IxtelinCenterService()
        {
            // Captures the dispatcher of the constructing thread; _client_ExitApp later marshals
            // shutdown onto it.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
        }

        public bool IsNetworkUp
        {
            get { return _isNetworkUp; }
        }

        public void Initialize()
        {
            try
            {
                _client = new IxtelinCentralClient();
                _client.ExitApp += _client_ExitApp;
                _sysMenu = new SystemTrayRoot(IxtelinApps.ClientApp);
                // The menu is set to relaunch the application's launcher executable with
                // "-systray" from the app base directory.
                _sysMenu = new SystemTrayRoot(IxtelinApps.ClientApp) { LaunchPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CortexLauncher.exe"), LaunchArguments = "-systray" };
                // Adds the boost item unchecked and not checkable, so the menu already contains it
                // when InitializeSystray passes the menu to the client.
                SetBoostStatusInner(false);

                _networkMonitor = new NetworkMonitor();
                _networkMonitor.NetworkChanged += _networkMonitor_NetworkChanged;
                // Seeds the flag from the monitor's static state, because NetworkChanged only
                // reports later changes.
                _isNetworkUp = NetworkMonitor.NetworkIsUp;
            }
            catch (Exception e)
            {
                // An exception here skips the steps below, so the language handler is not attached
                // and IsInitialized stays false.
                throw new AccountSDKException(e);
            }
            LanguageService.Resource.LanguageChanged += Resource_LanguageChanged;
            _isInitialized = true;
            // Publishes only after the flag is set, so subscribers may call OpenIxtelinCenter or
            // OpenFeedback right away.
            EventService.GetEvent<IxtelinCenterServiceInitializedEvent>().Publish(null);
        }

        public async Task InitializeSystray()
        {
            await Task.Run(() =>
                {
                    try
                    {
                        var client = _client;
                        var sysMenu = _sysMenu;
                        // Before Initialize, or after Dispose, this logs a warning rather than
                        // throwing.
                        if (client != null && sysMenu != null)
                        {
                            client.SetSystemTray(sysMenu);
                        }
                        else
                        {
                            LogService.Warn("_client or _sysMenu is null.");
                        }
                    }
                    catch (Exception e)
                    {
                        throw new AccountSDKException(e);
                    }
                });
        }

        /// <summary>
        /// Because this is async void, the caller regains control before DisposeInner finishes, and
        /// an error from it is logged here instead of reaching the caller.
        /// </summary>
        public async void Dispose()
        {
            try
            {
                await Task.Run(() =>
                {
                    DisposeInner();
                });
            }
            catch (Exception e)
            {
                LogService.Error(e.ToString());
            }
        }

        private void DisposeInner()
        {
            // Games are cleared first, while _sysMenu is still set, so their items are taken off
            // the menu and not only forgotten.
            ClearGamesInner();
            LanguageService.Resource.LanguageChanged -= Resource_LanguageChanged;

            var client = _client;
            var boostItem = _boostItem;
            var sysMenu = _sysMenu;
            if (boostItem != null)
            {
                boostItem.Clicked -= _boostItem_Clicked;
                try
                {
                    if (sysMenu != null)
                    {
                        sysMenu.RemoveItem(_boostItem.Id);
                    }
                }
                catch (Exception e)
                {
                    throw new AccountSDKException(e);
                }
                _boostItem = null;
            }
            // The menu is only dropped; nothing here removes it from the client, which is disposed
            // next.
            if (sysMenu != null)
            {
                _sysMenu = null;
            }
            try
            {
                if (client != null)
                {
                    client.ExitApp -= _client_ExitApp;
                    client.Dispose();
                    _client = null;
                }
            }
            catch (Exception e)
            {
                throw new AccountSDKException(e);
            }
            var networkMonitor = _networkMonitor;
            if (networkMonitor != null)
            {
                networkMonitor.NetworkChanged -= _networkMonitor_NetworkChanged;
            }
        }

        public async Task OpenIxtelinCenter(IxtelinCenterPageNames pageName)
        {
            await Task.Run(() =>
                {
                    OpenIxtelinCenterInner(pageName);
                });
        }

        private void OpenIxtelinCenterInner(IxtelinCenterPageNames pageName)
        {
            // Throws before Initialize, even though the null check on _client below would
            // otherwise just log.
            CheckInitialized();

            try
            {
                var client = _client;
                if (client != null)
                {
                    client.ShowPage(pageName);
                }
                else
                {
                    LogService.Warn("_client is null.");
                }
            }
            catch (Exception e)
            {
                throw new AccountSDKException(e);
            }
        }

        public void OpenFeedback(UserFeedbackCategories feedbackCategory)
        {
            var userFeedbackInfo = new UserFeedback();
            userFeedbackInfo.Category = feedbackCategory;
            // Only a crash report gets a title; every other category leaves Title unset.
            if (feedbackCategory == UserFeedbackCategories.CrashReport)
            {
                userFeedbackInfo.Title = "Crash Report";
            }
            // Sends the entry assembly's version as supplemental data with the logs and data
            // files.
            userFeedbackInfo.SupplementalData = Assembly.GetEntryAssembly().GetName().Version.ToString();
            userFeedbackInfo.IsIncludeLogs = true;
            var dict =  Common.Common.FeedbackDataHelper.GetFeedbackDataFiles();
            userFeedbackInfo.SupplementalFiles = dict;

            var feedbackData = NatashaUtility.ToFeedbackData(userFeedbackInfo);

            // The feedback data is built before this check, so the data files are still gathered
            // when the service is not initialized.
            CheckInitialized();
            try
            {
                var client = _client;
                if (client != null)
                {
                    // The template is set before the page is shown, so the page opens with the
                    // category, title and files filled in.
                    client.SetFeedbackTemplate(IxtelinApps.ClientApp, feedbackData);
                    client.ShowFeedbackPage(IxtelinApps.ClientApp);
                }
                else
                {
                    LogService.Warn("_client is null.");
                }
            }
            catch (Exception e)
            {
                throw new AccountSDKException(e);
            }
        }

        public async Task SetBoostStatus(bool isBoosted)
        {
            await Task.Run(() =>
                {
                    SetBoostStatusInner(isBoosted);
                });
        }

        private void SetBoostStatusInner(bool isBoosted)
        {
            var text = GetBoostOrRestoreText(isBoosted);
            try
            {
                var boostItem = _boostItem;
                var sysMenu = _sysMenu;
                // On the first call, from Initialize, the menu is never null; a later call after
                // Dispose only logs and returns.
                if (sysMenu == null)
                {
                    LogService.Warn("_sysMenu is null.");
                    return;
                }
                // Example: Initialize calls this with false, which creates the item with the
                // "BoostNow" text, unchecked and not checkable. A later SetBoostStatus(true) takes
                // the else branch, makes it checkable, sets the "RestoreNow" text and checks it.
                if (boostItem == null)
                {
                    boostItem = new SystemTrayItem(text, "")
                    {
                        Type = SystemTrayItem.SpecialType.CommandItem,
                        Checked = isBoosted,
                    };
                    boostItem.Clicked += _boostItem_Clicked;
                    boostItem.IsCheckable = false;
                    _boostItem = boostItem;
                    sysMenu.AddItem(boostItem);
                }
                else
                {
                    if (boostItem.IsCheckable == false)
                    {
                        boostItem.IsCheckable = true;
                    }
                    boostItem.Text = text;
                    boostItem.Checked = isBoosted;
                }
            }
            catch (Exception e)
            {
                throw new AccountSDKException(e);
            }
        }

        public async Task SetGames(IEnumerable<SystrayGame> games)
        {
            await Task.Run(() =>
                {
                    SetGamesInner(games);
                });
        }

        /// <summary>
        /// The count is read under _lock because SetGamesInner and ClearGamesInner change the
        /// dictionary from pool threads.
        /// </summary>
        public int GetGamesCount()
        {
            int count = 0;
            lock (_lock)
            {
                count = _gameItems.Count;
            }
            return count;
        }

        private void SetGamesInner(IEnumerable<SystrayGame> games)
        {
            // Remove all previous games.
            ClearGamesInner();
            var sysMenu = _sysMenu;
            if (sysMenu == null)
            {
                LogService.Warn("_sysMenu is null.");
                return;
            }

            try
            {
                // Set new list of games to systray.
                foreach (var game in games)
                {
                    var item = new SystemTrayItem(game.Name, "");
                    item.DisplayImage = game.Image;
                    item.Clicked += GameItem_Clicked;
                    // The item is added to the menu before it is recorded; if AddItem throws, the
                    // item never enters _gameItems and ClearGamesInner will not remove it later.
                    sysMenu.AddItem(item);

                    lock (_lock)
                    {
                        // Dictionary.Add throws if the key is already present; keys are the newly
                        // created items, so each pass adds a fresh key.
                        _gameItems.Add(item, game);
                    }
                }
            }
            catch (Exception e)
            {
                throw new AccountSDKException(e);
            }
        }

        /// <summary>
        /// A linear scan by EntryID under the lock; several games may share an ID, and any match
        /// returns true.
        /// </summary>
        public bool IsGameInSystray(Guid entryID)
        {
            lock (_lock)
            {
                foreach (var game in _gameItems)
                {
                    if (game.Value.EntryID == entryID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public async Task ModifyGameCover(Guid entryID, Bitmap cover)
        {
            await Task.Run(() =>
                {
                    SystemTrayItem item = null;
                    SystrayGame systrayGame = null;
                    lock (_lock)
                    {
                        // The loop does not stop at a match, so when several games share the
                        // EntryID only the last one enumerated gets the new cover.
                        foreach (var game in _gameItems)
                        {
                            if (game.Value.EntryID == entryID)
                            {
                                item = game.Key;
                                systrayGame = game.Value;
                            }
                        }
                    }
                    if (item != null && systrayGame != null)
                    {
                        // The item and the game object are both pointed at the same cover, so
                        // later clears and clicks see the new image.
                        item.DisplayImage = cover;
                        systrayGame.Image = cover;
                    }
                });
        }

        public async Task ClearGames()
        {
            await Task.Run(() =>
                {
                    ClearGamesInner();
                });
        }

        private void ClearGamesInner()
        {
            try
            {
                Dictionary<SystemTrayItem, SystrayGame> dict = null;
                lock (_lock)
                {
                    // Copies the items and empties the dictionary under the lock, then does the
                    // menu work outside it. A click that arrives meanwhile finds no entry, and
                    // GameItem_Clicked logs "Game is removed".
                    dict = new Dictionary<SystemTrayItem, SystrayGame>(_gameItems);
                    _gameItems.Clear();
                }
                var sysMenu = _sysMenu;
                foreach (var item in dict)
                {
                    item.Key.Clicked -= GameItem_Clicked;
                    if (sysMenu != null)
                    {
                        sysMenu.RemoveItem(item.Key.Id);
                    }

                    if (item.Key.DisplayImage != null)
                    {
                        // Disposes the image held by the item. SetGamesInner and ModifyGameCover
                        // assign the game's image to it, so that image must not be used after a
                        // clear.
                        item.Key.DisplayImage.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                throw new AccountSDKException(e);
            }
        }

        public async Task OpenSystrayNotification(string title, string content, IxtelinSystrayNotificationIcons icon)
        {
            await Task.Run(() =>
                {
                    OpenSystrayNotificationInner(title, content, icon);
                });
        }

        private void OpenSystrayNotificationInner(string title, string content, IxtelinSystrayNotificationIcons icon)
        {
            Ixtelin.ActionService.SystrayMessageIcon mIcon;
            // None, Warning and Error map one to one; every other value falls to Info.
            switch (icon)
            {
                case IxtelinSystrayNotificationIcons.None:
                    mIcon = SystrayMessageIcon.None;
                    break;
                case IxtelinSystrayNotificationIcons.Warning:
                    mIcon = SystrayMessageIcon.Warning;
                    break;
                case IxtelinSystrayNotificationIcons.Error:
                    mIcon = SystrayMessageIcon.Error;
                    break;
                default:
                    mIcon = SystrayMessageIcon.Info;
                    break;
            }

            try
            {
                var client = _client;
                if (client != null)
                {
                    client.ShowSystemTrayMessage(title, content, mIcon);
                }
                else
                {
                    LogService.Warn("_client is null");
                }
            }
            catch (Exception e)
            {
                throw new AccountSDKException(e);
            }
        }

        /// <summary>
        /// Recomputes the boost text from the item's current Checked state, so a language switch
        /// keeps the boost or restore meaning. Errors are only logged because the event comes from
        /// the language service.
        /// </summary>
        private void Resource_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            var boostItem = _boostItem;
            if (boostItem == null)
            {
                LogService.Warn("_boostItem is null.");
                return;
            }
            try
            {
                // Example: while boosted, Checked is true, so the text becomes the "RestoreNow"
                // string in the new language.
                var text = GetBoostOrRestoreText(boostItem.Checked);
                boostItem.Text = text;
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Refresh systray text failed.\r\n{0}", ex));
            }
        }

        /// <summary>
        /// Returns the restore label while boosted and the boost label otherwise, so the item
        /// always names the action a click would trigger.
        /// </summary>
        private string GetBoostOrRestoreText(bool isBoosted)
        {
            string boostText;
            if (isBoosted)
            {
                boostText = LanguageService.GetText("Booster_Boost_RestoreNow", Ixtelin.Toolkit.Controls.TextCases.None);
            }
            else
            {
                boostText = LanguageService.GetText("Booster_Boost_BoostNow", Ixtelin.Toolkit.Controls.TextCases.None);
            }
            return boostText;
        }

        private void GameItem_Clicked(object sender, EventArgs e)
        {
            SystrayGame game = null;
            var item = sender as SystemTrayItem;
            if (item == null)
            {
                LogService.Warn("sender is not SystemTrayItem.");
                return;
            }

            // The lookup is made under the lock; a game removed by a concurrent clear yields null
            // and the click is dropped with a warning.
            lock (_lock)
            {
                if (_gameItems.ContainsKey(item))
                {
                    game = _gameItems[item];
                }
            }
            if (game == null)
            {
                LogService.Warn(string.Format("Game is removed:{0}", item.Text));
                return;
            }
            EventService.GetEvent<SystrayGameClickEvent>().Publish(game);
        }

        private void _boostItem_Clicked(object sender, EventArgs e)
        {
            // The boost item carries no payload; subscribers decide whether to boost or restore.
            EventService.GetEvent<SystrayBoostEvent>().Publish(null);
        }

        private void _client_ExitApp(object sender, AppExitEventArgs e)
        {
            LogService.Info(string.Format("Natasha notify ExitApp: Application={0}", e.Application));
            // Shuts down only when the exit request names ClientApp or ClientOnly; other
            // applications are only logged.
            if (e.Application == IxtelinApps.ClientApp || e.Application == IxtelinApps.ClientOnly)
            {
                // The event may be raised on a client thread, so shutdown is queued onto the
                // dispatcher captured at construction unless this already is that thread.
                if (_dispatcher.CheckAccess())
                {
                    ShutdownFromSystray();
                }
                else
                {
                    _dispatcher.BeginInvoke(new Action(ShutdownFromSystray));
                }
            }
        }

        private void ShutdownFromSystray()
        {
            // The flag is set before Shutdown, so shutdown code can tell this exit came from the
            // tray.
            AppService.IsShutdownFromSystray = true;
            AppService.Shutdown();
        }

        private void _networkMonitor_NetworkChanged(object sender, NetworkChangedEventArgs e)
        {
            // The field is updated before publishing, so a subscriber that reads IsNetworkUp sees
            // the new value.
            _isNetworkUp = e.NetworkIsUp;
            EventService.GetEvent<NetworkStatusChangedEvent>().Publish(_isNetworkUp);
        }

        /// <summary>
        /// Only OpenIxtelinCenterInner and OpenFeedback call this; the other operations rely on
        /// null checks of the fields instead.
        /// </summary>
        private void CheckInitialized()
        {
            if (!_isInitialized)
            {
                throw new Exception("Not initialized.");
            }
        }
    }
}
