/*
 * Wraps a native boost library behind IBoostService as one shared export. Boost and restore are
 * driven through a TaskStates cycle, and the class keeps cached lists of processes, services,
 * third-party services and other items that callers can mark for boosting. Most public calls run
 * on the thread pool and first await Init, which loads BoostConfig from application-data storage,
 * initializes the native module once and sets the starting state. State changes go through
 * SetState, which re-registers the global hotkeys valid in the new state and publishes an event;
 * the hotkey handler in turn calls StartBoost, StartRestore and ExitGameVisualDesk. The item lists
 * are guarded by itemsObj, config file access by fileObj, and first-time initialization by
 * initObj.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Win32;
using Ixtelin.Common.Hotkey;
using Ixtelin.Common.Storage;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Booster;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Services.Booster.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace MelraZo.Services.Booster
{
#pragma warning disable 168,169,649

    /// <summary>
    /// Exported with CreationPolicy.Shared, so importers of IBoostService share one instance; the
    /// constructor starts initialization and subscribes to session ending, which Dispose undoes.
    /// </summary>
    [Export(typeof(IBoostService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class BoostService : BoostServiceBase, IBoostService
    {
        #region Fields
        /// <summary>
        /// Serializes UpdateBoostConfig and SaveBoostConfig so a read and a write of
        /// BoostConfig.xml never overlap.
        /// </summary>
        private object fileObj = new object();
        /// <summary>
        /// Null until UpdateBoostConfig first runs; its finally block then leaves either the
        /// deserialized file or a default object here. Setters such as SetAutoBoostEnable and
        /// SetHotkey do nothing while it is still null.
        /// </summary>
        private BoostConfig boostConfig = null;
        /// <summary>
        /// Becomes true only after InitModule and the follow-up native calls in Init succeed; a
        /// failed attempt leaves it false so the next Init call tries again.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Starting capacity and size handed to the native detail queries in TryGetBoostObject; a
        /// reply asking for more space gets one retry with the size written back.
        /// </summary>
        private readonly int DEFAULT_BUFFER_SIZE = 200000;
        private object initObj = new object();
        /// <summary>
        /// While true, HotkeyService_HotKeyDown ignores every key press.
        /// </summary>
        private bool isHotkeyLocked = false;
        /// <summary>
        /// Cycles Ready → Processing → Completed → Restoring → Ready. Apart from Init's first
        /// assignment of Ready, it is written only through SetState, so each change also resets
        /// hotkeys and publishes BoostTaskStateChangedEvent. It is read without a lock.
        /// </summary>
        private TaskStates state;
        /// <summary>
        /// True only while RefreshBoostItems re-reads the lists; StartBoost and StartRestore poll
        /// it up to three times at 200 ms, then return without doing anything if it is still set.
        /// </summary>
        private bool isBusy = false;
        /// <summary>
        /// Guards processes, others, services and nonWindowsServices, and lastGetItemsTime.
        /// </summary>
        private object itemsObj = new object();
        /// <summary>
        /// Created lazily on the UI dispatcher by InitHotkey once the main window has an
        /// HwndSource; null before that, in which case ResetHotKey and SetHotkeyLock skip their
        /// hotkey work.
        /// </summary>
        private HotkeyService hotkeyService;
        /// <summary>
        /// Set by SetVisualDeskGamePid and consumed by the next InnerStartBoost, which clears it in
        /// its finally block whatever the outcome.
        /// </summary>
        private string currentGamePid = string.Empty;
        #endregion // Fields

        #region Callbacks
        /// <summary>
        /// Holds the progress delegate passed to InitModule, so the delegate stays referenced for
        /// as long as this service.
        /// </summary>
        BoostProgressChangedCallback _boostProgressChangedCallback;
        /// <summary>
        /// The next four lists are cleared and refilled in place by the InnerGet methods; public
        /// getters hand out copies taken under itemsObj.
        /// </summary>
        private List<BoostProcess> processes;
        private List<BoostOther> others;
        private List<BoostObject> services;
        /// <summary>
        /// Services the native data flags as IsThirdService; services holds the rest.
        /// </summary>
        private List<BoostObject> nonWindowsServices;
        #endregion // Callbacks

        #region Ctors
        /// <summary>
        /// Init is started here without being awaited; every later public call awaits Init again,
        /// which returns at once after a successful first run.
        /// </summary>
        public BoostService()
        {
            _boostProgressChangedCallback = HandleBoostProgressChanged;
            processes = new List<BoostProcess>();
            others = new List<BoostOther>();
            services = new List<BoostObject>();
            nonWindowsServices = new List<BoostObject>();
            // Starting the timer at construction does not block the first refresh, because the
            // throttle in RefreshBoostItems also needs a non-empty process list.
            lastGetItemsTime = DateTime.Now;
           
            // Ending the Windows session disposes the service through SystemEvents_SessionEnding.
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            Init();
        }
        #endregion // Ctors

        #region Methods

        #region Implement of IBoostService

        /// <summary>
        /// Switches the native module between the recommended config directory and the current-user
        /// one. A request matching the current IsRecommended returns early, and that return leaves
        /// only the lambda. On success the flag is stored, the lists are re-read with the throttle
        /// bypassed, and the config is saved with BoostConfigChangedEvent raised. Any failure
        /// inside the try is logged and rethrown wrapped, so awaiting callers see it.
        /// </summary>
        public async Task ChangeConfigInfo(bool isRecommended)
        {
            await Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (!initResult)
                {
                    // Raised outside the try, so this case reaches the caller unwrapped and
                    // unlogged.
                    throw new Exception("service not init");
                }

                try
                {
                    // Init returning true means UpdateBoostConfig has run, and its finally block
                    // always leaves boostConfig non-null.
                    if (isRecommended == this.boostConfig.IsRecommended)
                    {
                        return;
                    }

                    NativeOperateResult result = NativeOperateResult.Success;
                    if (isRecommended)
                    {
                        // true selects CommonPaths.ConfigDirectory, the same directory Init hands
                        // to InitModule; false selects the current-user directory.
                        result = this.ChangeConfigInfo(CommonPaths.ConfigDirectory, isRecommended);
                    }
                    else
                    {
                        result = this.ChangeConfigInfo(CommonPaths.CurrentUserConfigDirectory, isRecommended);
                    }

                    if (result != NativeOperateResult.Success)
                    {
                        throw new Exception(result.ToString());
                    }

                    this.boostConfig.IsRecommended = isRecommended;

                    // Forced, because the one-second throttle would otherwise keep lists read
                    // under the previous config.
                    await this.RefreshBoostItems(true);
                    await this.SaveBoostConfig(true);
                }
                catch (Exception ex)
                {
                    string err = "ChangeConfigInfo failed: " + ex.Message + ex.StackTrace;
                    LogService.Error(err);
                    throw new Exception(err, ex);
                }
            });
        }

        /// <summary>
        /// Releases the native model first, then unregisters the hotkeys and detaches the handlers.
        /// Exceptions are logged and not rethrown, so it also runs quietly when called from the
        /// session-ending handler.
        /// </summary>
        public void Dispose()
        {
            try
            {
                this.ReleaseModel();
                if (this.hotkeyService != null)
                {
                    this.hotkeyService.UnregisterAllHotkey();
                    this.hotkeyService.HotKeyDown -= HotkeyService_HotKeyDown;
                }
                SystemEvents.SessionEnding -= SystemEvents_SessionEnding;
            }
            catch (Exception ex)
            {
                LogService.Error("Boost service dispose failed: " + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Failures are only logged, so the returned task completes normally either way;
        /// GameVisualDesktopExitedEvent is raised only when the native call reports success.
        /// </summary>
        public Task ExitGameVisualDesk()
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    NativeOperateResult result = this.ExitGameDesk();
                    if (result != NativeOperateResult.Success)
                    {
                        throw new Exception(result.ToString());
                    }
                    this.RaiseExitVisualDeskEvent();
                }
                catch (Exception ex)
                {
                    LogService.Error("ExitGameVisualDesk failed" + ex.Message + ex.StackTrace);
                }                
            });
        }

        /// <summary>
        /// Re-reads BoostConfig.xml on every call and returns the object this service holds, not a
        /// copy; changes made by the caller affect the service until the next reload replaces it.
        /// </summary>
        public async Task<BoostConfig> GetBoostConfig()
        {
            await this.UpdateBoostConfig();
            return this.boostConfig;
        }

        /// <summary>
        /// True only when the native getter returns exactly 1; throws if initialization has not
        /// succeeded.
        /// </summary>
        public async Task<bool> GetCpuSleepModeEnable()
        {
            return await Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    bool result = this.CheckCpuUnparkBoostEnabled();
                    return result;
                }

                throw new Exception(" service not init");
            });
        }

        /// <summary>
        /// Queries the native module on each call rather than BoostConfig.IsExplorerEnabled, which
        /// StartBoost stores from this result.
        /// </summary>
        public async Task<bool> GetExplorerEnabled()
        {
            return await Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    bool result = this.CheckExplorerEnable();
                    return result;
                }

                throw new Exception(" service not init");
            });
        }

        /// <summary>
        /// Native query, not the cached config flag; StartBoost, StartRestore and ResetHotKey rely
        /// on it for the live game-desktop state.
        /// </summary>
        public async Task<bool> GetGameDesktopEnabled()
        {
            return await Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    bool result = this.CheckGameDesktopEnable();
                    return result;
                }

                throw new Exception(" service not init");
            });
        }

        /// <summary>
        /// Refreshes first, subject to the one-second throttle, so two quick calls may share one
        /// native read.
        /// </summary>
        public async Task<List<BoostObject>> GetNonWindowsServices()
        {
            return await Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    await this.RefreshBoostItems(false);
                    // A copy taken under itemsObj, so a later refresh cannot change it while the
                    // caller reads it.
                    lock (this.itemsObj)
                    {
                        return this.nonWindowsServices.ToList();
                    }
                }

                throw new Exception(" service not init");
            });
        }

        /// <summary>
        /// The returned BoostOther entries carry the key-style Name and Description built in
        /// InnerGetOthers.
        /// </summary>
        public async Task<List<BoostOther>> GetOtherBoostItems()
        {
            return await Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    await this.RefreshBoostItems(false);
                    lock (this.itemsObj)
                    {
                        return this.others.ToList();
                    }
                }

                throw new Exception(" service not init");
            });
        }

        /// <summary>
        /// The list excludes the entry whose name equals this application's AppDomain friendly
        /// name, as filtered in InnerGetProcesses.
        /// </summary>
        public async Task<List<BoostProcess>> GetProcesses()
        {
            return await Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    await this.RefreshBoostItems(false);
                    lock (this.itemsObj)
                    {
                        return this.processes.ToList();
                    }
                }

                throw new Exception(" service not init");
            });
        }

        /// <summary>
        /// Holds only entries not flagged IsThirdService; those go to GetNonWindowsServices.
        /// </summary>
        public async Task<List<BoostObject>> GetServices()
        {
            return await Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    await this.RefreshBoostItems(false);
                    lock (this.itemsObj)
                    {
                        return this.services.ToList();
                    }
                }

                throw new Exception(" service not init");
            });
        }

        /// <summary>
        /// Read without locking, so the value can change right after it is returned.
        /// </summary>
        public TaskStates GetState()
        {
            return this.state;
        }

        /// <summary>
        /// Throws when initialization failed or the native setter reports anything other than
        /// Success.
        /// </summary>
        public Task SetCpuSleepMode(bool isEnabled)
        {
            return Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    NativeOperateResult result = this.SetCpuUnparkBoost(isEnabled);
                    if (result != NativeOperateResult.Success)
                    {
                        throw new Exception(" SetCpuUnparkBoost failed:" + result.ToString());
                    }
                }
                else
                {
                    throw new Exception(" service not init");
                }
            });
        }

        /// <summary>
        /// Matches cached third-party services by Name, sends the first match to the native setter
        /// with isThirdService true, and only after success copies boostNeeded to every cached
        /// entry with that name. The whole step runs under itemsObj so a refresh cannot replace the
        /// list midway. With no match nothing happens and no exception is raised; on native failure
        /// the cache stays as it was and the exception reaches the caller.
        /// </summary>
        public Task SetNonWindowsServiceBoostState(BoostObject target, bool boostNeeded)
        {
            return Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    lock (this.itemsObj)
                    {
                        var temp = this.nonWindowsServices.Where(
                            item => item.Name == target.Name);
                        if (temp != null && temp.Count() > 0)
                        {
                            NativeOperateResult result = this.SetServiceStatus(temp.ElementAt(0).Name, true, boostNeeded);
                            if (result != NativeOperateResult.Success)
                            {
                                throw new Exception(string.Format(" SetNonWindowsServiceBoostState failed: name:{0},isboost:{1},code:{2}",
                                    target.Name, boostNeeded, result.ToString()));
                            }

                            foreach (var item in temp)
                            {
                                item.NeedBoost = boostNeeded;
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception(" service not init");
                }
            });
        }

        /// <summary>
        /// Matches by ID, not Name, and passes the ID to the native setter as a string; the
        /// target's Name appears only in the error text. StartBoost and StartRestore call this with
        /// ID 1 next to the game-desktop setting and ID 5 next to the explorer setting.
        /// </summary>
        public Task SetOtherItemBoostState(BoostOther target, bool boostNeeded)
        {
            return Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    lock (this.itemsObj)
                    {
                        var temp = this.others.Where(
                            item => item.ID == target.ID);
                        if (temp != null && temp.Count() > 0)
                        {
                            NativeOperateResult result = this.SetOtherStatus(temp.ElementAt(0).ID.ToString(), boostNeeded);
                            if (result != NativeOperateResult.Success)
                            {
                                throw new Exception(string.Format(" SetOtherItemBoostState failed: name:{0},isboost:{1},code:{2}",
                                    target.Name, boostNeeded, result.ToString()));
                            }

                            foreach (var item in temp)
                            {
                                item.NeedBoost = boostNeeded;
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception(" service not init");
                }
            });
        }

        /// <summary>
        /// The BlackList flag sent to the native setter comes from the cached entry, not from the
        /// caller's object.
        /// </summary>
        public Task SetProcessBoostState(BoostProcess target, bool boostNeeded)
        {
            return Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    lock (this.itemsObj)
                    {
                        var temp = this.processes.Where(
                            item => item.Name == target.Name);
                        if (temp != null && temp.Count() > 0)
                        {
                            NativeOperateResult result = this.SetProcessStatus(
                                    temp.ElementAt(0).Name, temp.ElementAt(0).BlackList, boostNeeded);
                            if (result != NativeOperateResult.Success)
                            {
                                throw new Exception(string.Format(" SetProcessBoostState failed: name:{0},isboost:{1},code:{2}",
                                    target.Name, boostNeeded, result.ToString()));
                            }

                            foreach (var item in temp)
                            {
                                item.NeedBoost = boostNeeded;
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception(" service not init");
                }
            });
        }

        /// <summary>
        /// Same pattern as SetNonWindowsServiceBoostState, but with isThirdService false and the
        /// services list.
        /// </summary>
        public Task SetServiceBoostState(BoostObject target, bool boostNeeded)
        {
            return Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (initResult)
                {
                    lock (this.itemsObj)
                    {
                        var temp = this.services.Where(
                            item => item.Name == target.Name);
                        if (temp != null && temp.Count() > 0)
                        {
                            NativeOperateResult result = this.SetServiceStatus(temp.ElementAt(0).Name, false, boostNeeded);
                            if (result != NativeOperateResult.Success)
                            {
                                throw new Exception(string.Format(" SetServiceBoostState failed: name:{0},isboost:{1},code:{2}",
                                    target.Name, boostNeeded, result.ToString()));
                            }

                            foreach (var item in temp)
                            {
                                item.NeedBoost = boostNeeded;
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception(" service not init");
                }
            });
        }
        /// <summary>
        /// Time of the last full refresh; RefreshBoostItems reads and writes it under itemsObj.
        /// </summary>
        private DateTime lastGetItemsTime;
        /// <summary>
        /// Runs only from Ready. Before boosting it records the live game-desktop and explorer
        /// states in the config. For a boost not launched with a game (isLaunchGame false) it then
        /// switches off other items 1 and 5 if they were on; if isLaunchGame is true it publishes
        /// BoosterStartBoostEvent with the MainUI trigger instead. StartRestore later compares
        /// those saved flags with the live state to switch the items back on. Every exception is
        /// logged here and none reaches the caller.
        /// </summary>
        public async Task StartBoost(bool isLaunchGame = false, bool isHideWin = false)
        {
            try
            {
                if (state != TaskStates.Ready)
                {
                    return;
                }

                if (this.isBusy)
                {
                    // Waits at most three times 200 ms for a running list refresh, then gives up
                    // silently if it is still busy.
                    for (int i = 0; i < 3; i++)
                    {
                        await Task.Delay(200);
                        if (!this.isBusy) break;
                    }
                }

                if (this.isBusy)
                {
                    return;
                }

                if (this.boostConfig != null)
                {
                    // These getters await Init and throw when it fails; the outer catch turns that
                    // into a logged, skipped boost.
                    this.boostConfig.IsGameDesktopEnabled = await this.GetGameDesktopEnabled();
                    this.boostConfig.IsExplorerEnabled = await this.GetExplorerEnabled();                    
 
                    if (!isLaunchGame)
                    {
                        if (this.boostConfig.IsGameDesktopEnabled)
                        {
                            await this.SetOtherItemBoostState(
                                new BoostOther() { ID = 1, Name = "boost" },
                                false);
                        }

                        // Read again after item 1 may have been switched off. Example: both on →
                        // item 1 set false, explorer re-read as on → item 5 set false; config
                        // still holds true for both.
                        this.boostConfig.IsExplorerEnabled = await this.GetExplorerEnabled();
                        if(this.boostConfig.IsExplorerEnabled)
                        {
                            await this.SetOtherItemBoostState(
                                new BoostOther() { ID = 5, Name = "boost" },
                                false);
                        }                        
                    }
                    else
                    {
                        try
                        {
                            var boosterStartBoostEvent = EventService.GetEvent<BoosterStartBoostEvent>();
                            boosterStartBoostEvent?.Publish(new BoostStartData() { Trigger = BoostActionTriggerSources.MainUI });
                        }
                        catch (Exception ex)
                        {
                            LogService.Error("record boost Start error:" + ex.Message + ex.StackTrace);
                        }                       
                    }

                    // Saved without BoostConfigChangedEvent; the flags stored here are what
                    // StartRestore compares against.
                    await this.SaveBoostConfig(false);
                }

                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Saved window state and visibility are what SetState uses on returning to
                    // Ready to decide whether to show the main window again.
                    BoosterServiceModule.MainWinState = Application.Current.MainWindow.WindowState;
                    BoosterServiceModule.IsMainWinVisible = Application.Current.MainWindow.IsVisible;
                    if (isHideWin && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
                    {
                        Application.Current.MainWindow.Hide();
                    }
                }));

                // InnerStartBoost rethrows its failures; the catch below logs them a second time.
                await this.InnerStartBoost();
            }
            catch (Exception ex)
            {
                LogService.Error("StartBoost failed" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Runs only from Completed and, like StartBoost, gives up if a list refresh stays busy for
        /// about 600 ms. It sets Restoring and calls the native restore. On success it switches
        /// items 1 and 5 back to the flags StartBoost saved, wherever they differ from the live
        /// state. Example: config says game desktop true, native now reports false → item 1 set
        /// true and BoostItemsListChangedEvent raised. Errors are logged and not rethrown.
        /// </summary>
        public async Task StartRestore()
        {
            await Task.Run(async () =>
            {
                bool isInit = await this.Init();
                if (isInit)
                {
                    try
                    {
                        if (state != TaskStates.Completed)
                        {
                            return;
                        }

                        if (this.isBusy)
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                await Task.Delay(200);
                                if (!this.isBusy) break;
                            }
                        }

                        if (this.isBusy)
                        {
                            return;
                        }

                        // Restoring has no hotkeys in ResetHotKey, so the hotkeys are unregistered
                        // while the restore runs.
                        this.SetState(TaskStates.Restoring);

                        // On a native failure the state goes back to Boosted so the user can try
                        // restoring again; the finally block then leaves it there.
                        Tuple<NativeOperateResult, NativeBoostState> restoreResult = this.RestoreFromBoost();
                        if (restoreResult.Item1 != NativeOperateResult.Success)
                        {
                            // Leaving Restoring here stops the finally block from moving on to
                            // Ready, so the restore hotkey is registered again.
                            this.SetState(TaskStates.Completed);
                            LogService.Error(string.Format("start restore failed : code:{0},{1}",
                                restoreResult.Item1.ToString(), restoreResult.Item2.ToString()));
                            return;
                        }
                        else
                        {
                            bool needRefreshLst = false;

                            var isEnabled = await this.GetGameDesktopEnabled();
                            if (this.boostConfig != null && this.boostConfig.IsGameDesktopEnabled != isEnabled)
                            {
                                await this.SetOtherItemBoostState(
                                    new BoostOther() { ID = 1, Name = "boost" },
                                    this.boostConfig.IsGameDesktopEnabled);
                                needRefreshLst = true;
                            }

                            var isExplorerOn = await this.GetExplorerEnabled();
                            if (this.boostConfig != null && this.boostConfig.IsExplorerEnabled != isExplorerOn)
                            {
                                await this.SetOtherItemBoostState(
                                    new BoostOther() { ID = 5, Name = "boost" },
                                    this.boostConfig.IsExplorerEnabled);
                                needRefreshLst = true;
                            }

                            // One list-changed event covers either or both item changes.
                            if (needRefreshLst)
                            {
                                this.RaiseBoostItemsListChangedEvent();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("RestoreFromBoost falied" + ex.Message + ex.StackTrace);
                    }
                    finally
                    {
                        // Reached after success or after an exception thrown while in Restoring;
                        // either way the service returns to Ready after a one-second pause.
                        if (this.state == TaskStates.Restoring)
                        {
                            await Task.Delay(1000);                        
                            this.SetState(TaskStates.Ready);
                        }
                    }
                }
                else
                {
                    LogService.Error("service not init");
                }
            });
        }

        /// <summary>
        /// Does not await Init; it does nothing while the config is still null or already holds
        /// this value, and otherwise saves with BoostConfigChangedEvent raised.
        /// </summary>
        public Task SetAutoBoostEnable(bool enabled)
        {
            return Task.Run(async () =>
            {
                if (this.boostConfig != null && this.boostConfig.IsAutoBoost != enabled)
                {
                    this.boostConfig.IsAutoBoost = enabled;
                    await this.SaveBoostConfig();
                }
            });
        }

        /// <summary>
        /// An exception from ChangeConfigInfo propagates and fresh is not called; an exception
        /// thrown by fresh itself is only logged.
        /// </summary>
        public async Task SetRecommendedBoostEnable(bool enabled, Action fresh = null)
        {
            await this.ChangeConfigInfo(enabled);

            try
            {
                Action afterFresh = fresh;
                afterFresh?.Invoke();
            }
            catch (Exception exx)
            {
                LogService.Error("SetRecommendedBoostEnable fresh failed" 
                    + exx.Message + exx.StackTrace);
            }
        }

        /// <summary>
        /// Stores the key string for the chosen hotkey type and saves with an event when it
        /// changed. ResetHotKey runs afterwards in every case, including unknown types, so the
        /// registration always follows the current config and state.
        /// </summary>
        public Task SetHotkey(BoostHotkeyTypes type, string key)
        {
            return Task.Run(async () =>
            {
                switch (type)
                {
                    case BoostHotkeyTypes.ExitVisualDesktop:
                        if (this.boostConfig != null && this.boostConfig.ExitVisualDesktopHotkey != key)
                        {
                            this.boostConfig.ExitVisualDesktopHotkey = key;
                            await this.SaveBoostConfig();
                        }
                        break;
                    case BoostHotkeyTypes.Restore:
                        if (this.boostConfig != null && this.boostConfig.StartResoteHotkey != key)
                        {
                            this.boostConfig.StartResoteHotkey = key;
                            await this.SaveBoostConfig();
                        }
                        break;
                    case BoostHotkeyTypes.Start:
                        if (this.boostConfig != null && this.boostConfig.StartBoostHotkey != key)
                        {
                            this.boostConfig.StartBoostHotkey = key;
                            await this.SaveBoostConfig();
                        }
                        break;
                    default:
                        break;
                }

                // Queued on the UI dispatcher; ResetHotKey queues its own work there again.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.ResetHotKey();
                }));
            });
        }

        /// <summary>
        /// Takes effect only for the next InnerStartBoost, and only if the game desktop is enabled
        /// at that moment.
        /// </summary>
        public void SetVisualDeskGamePid(string pid)
        {
            this.currentGamePid = pid;
        }

        /// <summary>
        /// The flag also makes HotkeyService_HotKeyDown ignore presses. ResetHotKey does not read
        /// it, so a SetState call while locked can register hotkeys again; their presses are still
        /// ignored until unlocked.
        /// </summary>
        public void SetHotkeyLock(bool isLock)
        {
            this.isHotkeyLocked = isLock;
            // Locking unregisters every hotkey, and unlocking registers those valid in the
            // current state again.
            if (this.hotkeyService != null)
            {
                if (isLock)
                {
                    this.hotkeyService.UnregisterAllHotkey();
                }
                else
                {
                    this.ResetHotKey();
                }
            }
        }

        #endregion // Implement of IBoostService

        #region Inner methods

        /// <summary>
        /// Checks Ready again because state may have changed since StartBoost checked it. It moves
        /// to Processing, starts the native boost, and retries while the library reports Busy. On
        /// failure it goes back to Ready and throws. On success it optionally hands this process's
        /// id and the game pid to the native module, then sets Completed.
        /// </summary>
        private Task InnerStartBoost()
        {
            return Task.Run(async () =>
            {
                bool isInit = await this.Init();
                if (isInit)
                {
                    try
                    {
                        if (state != TaskStates.Ready)
                        {
                            return;
                        }

                        this.SetState(TaskStates.Processing);
                        Tuple<NativeOperateResult, NativeBoostState> boostResult = this.LibStartBoost();
                        if (boostResult.Item1 == NativeOperateResult.Busy)
                        {
                            // Up to three retries 300 ms apart, four native calls in all. Example:
                            // Busy, Busy, Success → the loop stops after the second retry; four
                            // Busy replies fall through to the failure branch.
                            for (int i = 0; i < 3; i++)
                            {
                                await Task.Delay(300);
                                boostResult = this.LibStartBoost();
                                if (boostResult.Item1 != NativeOperateResult.Busy)
                                    break;
                            }
                        }

                        if (boostResult.Item1 != NativeOperateResult.Success)
                        {
                            this.SetState(TaskStates.Ready);
                            throw new Exception(string.Format("code:{0},{1}",
                                boostResult.Item1.ToString(), boostResult.Item2.ToString()));
                        }

                        // The native module gets two ids here: this process first, then the game
                        // pid. Init sends this process's id alone.
                        if (this.CheckGameDesktopEnable() && !string.IsNullOrEmpty(this.currentGamePid))
                        {
                            var boostCur = new ValuesCollection();
                            boostCur.Values.Add(Process.GetCurrentProcess().Id.ToString());
                            boostCur.Values.Add(this.currentGamePid);
                            this.SetGameShowOnVirtualDesktop(boostCur);
                        }                        
                        this.SetState(TaskStates.Completed);
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("StartBoost falied" + ex.Message + ex.StackTrace);
                        // Propagates to StartBoost, which logs it again.
                        throw ex;
                    }
                    finally
                    {
                        // Cleared even on failure, so a pid applies to at most one boost attempt.
                        this.currentGamePid = string.Empty;
                    }
                }
                else
                {
                    LogService.Error("service not init");
                }
            });
        }

        /// <summary>
        /// Double-checked initialization: the config is loaded outside initObj because an await
        /// cannot sit inside a lock, and isInit is tested again inside it. State is set to Ready
        /// directly, without SetState, before the native module is initialized. A module left on
        /// the non-recommended config is switched to the current-user directory, and this process's
        /// id is registered. Any failure is logged and false returned, so the next call retries the
        /// whole sequence.
        /// </summary>
        private async Task<bool> Init()
        {
            return await Task.Run(async () =>
            {
                if (!this.isInit)
                {
                    await this.UpdateBoostConfig();
                    lock (this.initObj)
                    {
                        if (!this.isInit)
                        {
                            // Assigned directly, so this first Ready publishes no state event and
                            // triggers no hotkey reset.
                            this.state = TaskStates.Ready;
                            try
                            {
                                // The crash callback is a member inherited from BoostServiceBase.
                                NativeOperateResult result = this.InitModule(CommonPaths.ConfigDirectory, this._boostProgressChangedCallback, this._nativeDllCrashedCallback);
                                if (result == NativeOperateResult.Success)
                                {
                                    if (this.boostConfig != null && !this.boostConfig.IsRecommended)
                                    {
                                        result = this.ChangeConfigInfo(CommonPaths.CurrentUserConfigDirectory, this.boostConfig.IsRecommended);
                                        if (result != NativeOperateResult.Success)
                                        {
                                            throw new Exception("ChangeConfigInfo failed: " + result.ToString());
                                        }
                                    }

                                    ValuesCollection boostCur = new ValuesCollection();
                                    boostCur.Values.Add(Process.GetCurrentProcess().Id.ToString());
                                    this.SetGameShowOnVirtualDesktop(boostCur);

                                    // Set before the boosted check, so Init reports success even
                                    // if CheckIsBoosted or SetState below throws.
                                    this.isInit = true;
                                    // When the native module reports an existing boost, the
                                    // service starts in Completed and the restore hotkey becomes
                                    // active.
                                    if (this.CheckIsBoosted())
                                    {
                                        this.SetState(TaskStates.Completed);
                                    }
                                }
                                else
                                {
                                    throw new Exception("init module failed: " + result.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                LogService.Error("init failed:" + ex.Message + ex.StackTrace);
                            }
                        }
                    }
                }

                return this.isInit;
            });
        }

        /// <summary>
        /// UpdateBoostConfig calls this on every config load, and it creates the hotkey service
        /// only once, when the main window exists and has an HwndSource; until then each call does
        /// nothing and a later load tries again.
        /// </summary>
        private void InitHotkey()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this.hotkeyService == null
                    && Application.Current != null
                    && Application.Current.MainWindow != null
                    && PresentationSource.FromVisual(Application.Current.MainWindow) is System.Windows.Interop.HwndSource)
                {
                    this.hotkeyService = new HotkeyService(
                        PresentationSource.FromVisual(Application.Current.MainWindow) as System.Windows.Interop.HwndSource);
                    this.hotkeyService.HotKeyDown += HotkeyService_HotKeyDown;

                    // First registration happens here, since ResetHotKey calls made before the
                    // service existed had nothing to register.
                    this.ResetHotKey();
                }
            }));
        }

        /// <summary>
        /// Unregisters all hotkeys, then registers only those valid in the current state. Ready
        /// gets the start-boost key; Completed gets the restore key and, when the game desktop is
        /// enabled, the exit key. Processing and Restoring get none. Empty strings are never
        /// registered. The method is async void, so exceptions from the dispatched work do not
        /// reach its callers.
        /// </summary>
        private async void ResetHotKey()
        {
            await Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // Before InitHotkey has made the hotkey service there is nothing to register; it
                // calls this again once the service exists.
                if (this.boostConfig != null && this.hotkeyService != null)
                {
                    this.hotkeyService.UnregisterAllHotkey();

                    if (!string.IsNullOrEmpty(this.boostConfig.ExitVisualDesktopHotkey) && this.state == TaskStates.Completed)
                    {
                        // A live native query, awaited inside the dispatcher action; the remaining
                        // registrations wait for it.
                        bool isGameDesktopEnabled = await this.GetGameDesktopEnabled();

                        if (isGameDesktopEnabled)
                        {
                            this.hotkeyService.RegisterHotkey(this.boostConfig.ExitVisualDesktopHotkey, false);
                        }
                    }

                    if (!string.IsNullOrEmpty(this.boostConfig.StartBoostHotkey) && this.state == TaskStates.Ready)
                    {
                        this.hotkeyService.RegisterHotkey(this.boostConfig.StartBoostHotkey, false);
                    }

                    if (!string.IsNullOrEmpty(this.boostConfig.StartResoteHotkey) && this.state == TaskStates.Completed)
                    {
                        this.hotkeyService.RegisterHotkey(this.boostConfig.StartResoteHotkey, false);
                    }
                }
            }));
        }

        /// <summary>
        /// Every state change goes through here. Besides storing the value, it re-registers hotkeys
        /// and publishes BoostTaskStateChangedEvent. On Ready it shows the main window again if it
        /// was visible when StartBoost ran and is hidden now. Exceptions are logged, but the state
        /// assignment comes first and has already happened.
        /// </summary>
        private void SetState(TaskStates state)
        {
            try
            {
                LogService.Info(string.Format("SetState:state={0}", state));
                this.state = state;
                this.ResetHotKey();

                this.RaiseBoostTaskStateChangedEvent(state);
                if (state == TaskStates.Ready)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (Application.Current.MainWindow == null) return;
                        if (BoosterServiceModule.IsMainWinVisible && !Application.Current.MainWindow.IsVisible)
                        {
                            ShellData.SetOpenTrigger(Application.Current.MainWindow, ShellOpenTriggers.BoosterRestore);
                            Application.Current.MainWindow.Show();
                            // Setting Topmost true then false brings the window to the front
                            // without leaving it topmost.
                            Application.Current.MainWindow.Topmost = true;
                            Application.Current.MainWindow.Topmost = false;
                        }
                    }));
                }
            }
            catch (Exception ex)
            {
                LogService.Error("set state failed:" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Unless forced, it skips the native read when the process list is non-empty and the last
        /// refresh is under a second old. Example: a refresh at t = 0 s returns 40 processes; a
        /// call at 0.6 s returns at once, one at 1.2 s reads again. An empty process list disables
        /// the throttle. The list-changed event is published inside the lock after each real read.
        /// </summary>
        private Task RefreshBoostItems(bool isForced = false)
        {
            return Task.Run(() =>
            {
                lock (this.itemsObj)
                {
                    if (!isForced)
                    {
                        var timeSpan = DateTime.Now - this.lastGetItemsTime;
                        if (this.processes.Count > 0
                            && timeSpan.TotalSeconds < 1)
                        {
                            return;
                        }
                    }

                    this.isBusy = true;
                    // Each InnerGet method catches and logs its own errors, so a failure in one
                    // still lets the others run and isBusy get reset.
                    this.InnerGetProcesses();
                    this.InnerGetOthers();
                    this.InnerGetServices();
                    this.lastGetItemsTime = DateTime.Now;
                    this.isBusy = false;

                    this.RaiseBoostItemsListChangedEvent();
                }

            });
        }

        /// <summary>
        /// Rebuilds the cached process list from the native XML, copying each field into a
        /// BoostProcess. The list is cleared only after a successful read, so a failed read keeps
        /// the previous entries. Any entry named like this application's AppDomain friendly name is
        /// skipped, so the app never lists itself.
        /// </summary>
        private void InnerGetProcesses()
        {
            try
            {
                Tuple<NativeOperateResult, BoostProcessesCollection> procResult = this.LibGetProcesses();
                if (procResult.Item1 == NativeOperateResult.Success && procResult.Item2 != null)
                {
                    this.processes.Clear();
                    var currentExeName = AppDomain.CurrentDomain.FriendlyName;
                    foreach (BoostProcesses temp in procResult.Item2)
                    {
                        if (currentExeName == temp.Name)
                            continue;
                        BoostProcess process = new BoostProcess()
                        {
                            Name = temp.Name,
                            Pid = temp.Pid,
                            ParentPid = temp.ParentPid,
                            BlackList = temp.BlackList,
                            CpuUsage = temp.CpuUsage,
                            Description = temp.Description,
                            FilePath = temp.FilePath,
                            MemUsage = temp.MemUsage,
                            NeedBoost = temp.NeedBoost
                        };
                        this.processes.Add(process);
                    }
                }
                else
                {
                    LogService.Error("Get processes failed:" + procResult.Item1.ToString());
                }
            }
            catch (Exception ex)
            {
                LogService.Error("Get processes failed:" + ex.Message + ex.StackTrace);
            }            
        }

        /// <summary>
        /// Name and Description are key strings built from the ID rather than display text, for
        /// example ID 3 gives "Booster_Boost_OtherName3" and "Booster_Boost_OtherDescription3".
        /// </summary>
        private void InnerGetOthers()
        {
            try
            {
                Tuple<NativeOperateResult, BoostOthersCollection> othersResult = this.LibGetOthers();
                if (othersResult.Item1 == NativeOperateResult.Success && othersResult.Item2 != null)
                {
                    this.others.Clear();
                    foreach (BoostOthers temp in othersResult.Item2)
                    {
                        BoostOther other = new BoostOther()
                        {
                            ID = temp.ID,
                            NeedBoost = temp.NeedBoost,
                            Name = "Booster_Boost_OtherName" + temp.ID.ToString(),
                            Description = "Booster_Boost_OtherDescription" + temp.ID.ToString()
                        };
                        this.others.Add(other);
                    }
                }
                else
                {
                    LogService.Error("Get Others failed:" + othersResult.Item1.ToString());
                }
            }
            catch (Exception ex)
            {
                LogService.Error("InnerGetOthers failed" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Splits native services by IsThirdService into nonWindowsServices and services; both
        /// lists are cleared together and only after a successful read, so they always come from
        /// the same snapshot.
        /// </summary>
        private void InnerGetServices()
        {
            try
            {
                Tuple<NativeOperateResult, BoostServicesCollection> servicesResult = this.LibGetServices();
                if (servicesResult.Item1 == NativeOperateResult.Success && servicesResult.Item2 != null)
                {
                    this.services.Clear();
                    this.nonWindowsServices.Clear();
                    foreach (BoostServices temp in servicesResult.Item2)
                    {
                        BoostObject service = new BoostObject
                        {
                            Name = temp.Name,
                            Description = temp.Description,
                            NeedBoost = temp.NeedBoost
                        };

                        if (temp.IsThirdService)
                        {
                            this.nonWindowsServices.Add(service);
                        }
                        else
                        {
                            this.services.Add(service);
                        }
                    }
                }
                else
                {
                    LogService.Error("Get Services failed:" + servicesResult.Item1.ToString());
                }
            }
            catch (Exception ex)
            {
                LogService.Error("InnerGetServices" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// EventService.GetEvent may yield null here, in which case the null-conditional Publish
        /// skips publishing without error.
        /// </summary>
        private void RaiseBoostConfigChangedEvent(BoostConfig config)
        {
            var boostConfigChangedEvent = EventService.GetEvent<BoostConfigChangedEvent>();
            boostConfigChangedEvent?.Publish(config);
        }

        private void RaiseBoostProcessChangedEvent(BoostProcessData data)
        {
            var boostProcessChangedEvent = EventService.GetEvent<BoostProcessChangedEvent>();
            boostProcessChangedEvent?.Publish(data);
        }

        private void RaiseBoostTaskStateChangedEvent(TaskStates state)
        {
            var boostTaskStateChangedEvent = EventService.GetEvent<BoostTaskStateChangedEvent>();
            boostTaskStateChangedEvent?.Publish(state);
        }

        /// <summary>
        /// Publishes a null payload; subscribers have to fetch the lists again through the public
        /// getters.
        /// </summary>
        private void RaiseBoostItemsListChangedEvent()
        {
            var BoostItemsListChangedEvent = EventService.GetEvent<BoostItemsListChangedEvent>();
            BoostItemsListChangedEvent?.Publish(null);
        }

        private void RaiseExitVisualDeskEvent()
        {
            var gameVisualDesktopExitedEvent = EventService.GetEvent<GameVisualDesktopExitedEvent>();
            gameVisualDesktopExitedEvent?.Publish(null);
        }
        /// <summary>
        /// Always initializes against the directory passed in, with a fixed power-plan name and
        /// description; the native int is mapped to NativeOperateResult.
        /// </summary>
        private NativeOperateResult InitModule(string configDir, BoostProgressChangedCallback progressCallback, NativeDllCrashedCallback crashCallback)
        {
            return UtilityHelper.ConvertToStatusCode(
                BoostLib.__InitModule(configDir, "MelraZo Power Plan", "Activate when Boost is toggled on if selected in MelraZo",
                progressCallback, crashCallback));
        }

        /// <summary>
        /// The native call writes an id into logId, which is mapped to a NativeBoostState only on
        /// success; any other status pairs with NativeBoostState.Invalid.
        /// </summary>
        private Tuple<NativeOperateResult, NativeBoostState> LibStartBoost()
        {
            int logId = 0;
            NativeOperateResult status = UtilityHelper.ConvertToStatusCode(BoostLib.__StartBoost(ref logId));
            if (status == NativeOperateResult.Success)
            {
                NativeBoostState state = UtilityHelper.ConvertToBoostState(logId);
                return new Tuple<NativeOperateResult, NativeBoostState>(status, state);
            }

            return new Tuple<NativeOperateResult, NativeBoostState>(status, NativeBoostState.Invalid);
        }

        /// <summary>
        /// Same shape as LibStartBoost, around the native restore call.
        /// </summary>
        private Tuple<NativeOperateResult, NativeBoostState> RestoreFromBoost()
        {
            int logId = 0;
            NativeOperateResult status = UtilityHelper.ConvertToStatusCode(BoostLib.__Restore(ref logId));
            if (status == NativeOperateResult.Success)
            {
                NativeBoostState state = UtilityHelper.ConvertToBoostState(logId);
                return new Tuple<NativeOperateResult, NativeBoostState>(status, state);
            }

            return new Tuple<NativeOperateResult, NativeBoostState>(status, NativeBoostState.Invalid);
        }

        /// <summary>
        /// Calls the native stop entry point and ignores its return value.
        /// </summary>
        private void StopBoost()
        {
            BoostLib.__Stop();
        }

        /// <summary>
        /// The XML from TryGetBoostObject goes through ToStandardXml before deserializing. A parse
        /// failure is logged with the raw XML and returns Success with a null collection, which
        /// InnerGetProcesses treats as a failed read because it also checks for null.
        /// </summary>
        private Tuple<NativeOperateResult, BoostProcessesCollection> LibGetProcesses()
        {
            string xmlProc;
            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(this.TryGetBoostObject(BoostType.Process, out xmlProc));
            if (result == NativeOperateResult.Success)
            {
                try
                {
                    BoostProcessesCollection processes = UtilityHelper.Deserialize<BoostProcessesCollection>(UtilityHelper.ToStandardXml(xmlProc));
                    return new Tuple<NativeOperateResult, BoostProcessesCollection>(result, processes);
                }
                catch (Exception ex)
                {
                    LogService.Error(string.Format("GetProcesses status code: {0},\r\nXml: {1}\r\nException: {2}", result.ToString(), xmlProc, ex.ToString()));
                    return new Tuple<NativeOperateResult, BoostProcessesCollection>(result, null);
                }
            }

            return new Tuple<NativeOperateResult, BoostProcessesCollection>(result, null);
        }

        /// <summary>
        /// Unlike LibGetProcesses, a deserialization exception here is not caught locally; it
        /// reaches the catch in InnerGetServices.
        /// </summary>
        private Tuple<NativeOperateResult, BoostServicesCollection> LibGetServices()
        {
            string xmlServices;
            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(this.TryGetBoostObject(BoostType.Service, out xmlServices));
            if (result == NativeOperateResult.Success)
            {
                BoostServicesCollection services = UtilityHelper.Deserialize<BoostServicesCollection>(UtilityHelper.ToStandardXml(xmlServices));
                return new Tuple<NativeOperateResult, BoostServicesCollection>(result, services);
            }

            return new Tuple<NativeOperateResult, BoostServicesCollection>(result, null);
        }

        /// <summary>
        /// Deserialization errors propagate to InnerGetOthers, which logs them and keeps the old
        /// list.
        /// </summary>
        private Tuple<NativeOperateResult, BoostOthersCollection> LibGetOthers()
        {
            string xmlOthers;
            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(this.TryGetBoostObject(BoostType.Other, out xmlOthers));
            if (result == NativeOperateResult.Success)
            {
                BoostOthersCollection others = UtilityHelper.Deserialize<BoostOthersCollection>(UtilityHelper.ToStandardXml(xmlOthers));
                return new Tuple<NativeOperateResult, BoostOthersCollection>(result, others);
            }

            return new Tuple<NativeOperateResult, BoostOthersCollection>(result, null);
        }

        /// <summary>
        /// inBlackList is passed through unchanged; SetProcessBoostState takes it from the cached
        /// entry.
        /// </summary>
        private NativeOperateResult SetProcessStatus(string name, bool inBlackList, bool needBoost)
        {
            return UtilityHelper.ConvertToStatusCode(BoostLib.__SetProcessesBoost(name, inBlackList, needBoost));
        }

        /// <summary>
        /// isThirdService selects the native service group: true from
        /// SetNonWindowsServiceBoostState, false from SetServiceBoostState.
        /// </summary>
        private NativeOperateResult SetServiceStatus(string name, bool isThirdService, bool needBoost)
        {
            return UtilityHelper.ConvertToStatusCode(BoostLib.__SetServicesBoost(name, isThirdService, needBoost));
        }

        private NativeOperateResult SetOtherStatus(string id, bool needBoost)
        {
            return UtilityHelper.ConvertToStatusCode(BoostLib.__SetOthersBoost(id, needBoost));
        }

        /// <summary>
        /// A null collection sends a null string to the native call; otherwise the ids are
        /// serialized with UtilityHelper.Serialize first.
        /// </summary>
        private NativeOperateResult SetGameShowOnVirtualDesktop(ValuesCollection values)
        {
            string temp = null;
            if (values != null)
            {
                temp = UtilityHelper.Serialize<ValuesCollection>(values);
            }

            return UtilityHelper.ConvertToStatusCode(BoostLib.__SetGamePid(temp));
        }

        /// <summary>
        /// Only a native result of exactly 1 counts as boosted; 0, negative and any other value
        /// give false.
        /// </summary>
        private bool CheckIsBoosted()
        {
            int result = BoostLib.__IsBoosted();
            if (result != 1)
            {
                return false;
            }

            return true;
        }

        private NativeOperateResult ExitGameDesk()
        {
            return UtilityHelper.ConvertToStatusCode(BoostLib.__ExitGameDesk());
        }

        /// <summary>
        /// Exactly 1 means enabled; every other native value means disabled.
        /// </summary>
        private bool CheckGameDesktopEnable()
        {
            int result = BoostLib.__IsGameDeskTopEnable();
            if (result != 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same 1-means-true rule as the other native checks.
        /// </summary>
        private bool CheckExplorerEnable()
        {
            int result = BoostLib.__CheckExplorerEnable();
            if (result != 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Despite the parameter name, both the recommended and the current-user directory pass
        /// through here; autoMode carries the IsRecommended flag.
        /// </summary>
        private NativeOperateResult ChangeConfigInfo(string currentUserConfigDir, bool autoMode)
        {
            return UtilityHelper.ConvertToStatusCode(BoostLib.__ChangeConfigInfo(currentUserConfigDir, autoMode));
        }

        /// <summary>
        /// Calls the native stop-get entry point without checking a result.
        /// </summary>
        private void StopGetOperate()
        {
            BoostLib.__StopGetOperate();
        }

        /// <summary>
        /// Releases the native module; Dispose calls it before unregistering hotkeys.
        /// </summary>
        private void ReleaseModel()
        {
            BoostLib.__ReleaseModel();
        }

        /// <summary>
        /// Maps the native result so callers can compare against NativeOperateResult.Success.
        /// </summary>
        private NativeOperateResult SetCpuUnparkBoost(bool enabled)
        {
            return UtilityHelper.ConvertToStatusCode(BoostLib.__SetCpuUnparkBoost(enabled));
        }

        /// <summary>
        /// Exactly 1 from the native getter means enabled.
        /// </summary>
        private bool CheckCpuUnparkBoostEnabled()
        {
            int result = BoostLib.__GetCpuUnparkBoost();
            if (result != 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills a StringBuilder through the native detail call for the requested type and returns
        /// the raw native code. Only a code of 0 copies the text to outputXml; otherwise it stays
        /// empty. A type outside the three cases returns -1, and an exception returns 1 after
        /// logging.
        /// </summary>
        private Int32 TryGetBoostObject(BoostType infoType, out string outputXml)
        {
            outputXml = string.Empty;
            try
            {
                int value = -1;

                int size = this.DEFAULT_BUFFER_SIZE;
                StringBuilder builder = new StringBuilder(size);
                switch (infoType)
                {
                    case BoostType.Process:
                        value = BoostLib.__GetProcessesDetail(builder, ref size);
                        // On a return of 20 the call is made once more, with the builder's length
                        // set to the size the first call wrote back. Example: the first call
                        // reports 350000 → the builder is set to 350000 characters and queried
                        // again. A second 20 is returned as it is.
                        if (value == 20)
                        {
                            builder.Clear();
                            // Setting Length pads the cleared builder with null characters, so it
                            // holds at least size characters for the second call.
                            builder.Length = size;
                            value = BoostLib.__GetProcessesDetail(builder, ref size);
                        }
                        break;
                    case BoostType.Service:
                        value = BoostLib.__GetServicesDetail(builder, ref size);
                        if (value == 20)
                        {
                            builder.Clear();
                            builder.Length = size;
                            value = BoostLib.__GetServicesDetail(builder, ref size);
                        }
                        break;
                    case BoostType.Other:
                        value = BoostLib.__GetOthersDetail(builder, ref size);
                        if (value == 20)
                        {
                            builder.Clear();
                            builder.Length = size;
                            value = BoostLib.__GetOthersDetail(builder, ref size);
                        }
                        break;
                }

                if (value == 0)
                {
                    outputXml = builder.ToString();
                }

                return value;
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Get boost object exception. Boost type: {0}\r\n Exception info: {1}", infoType, ex));
                return (Int32)1;
            }
        }


        /// <summary>
        /// Loads BoostConfig.xml under fileObj. A missing or empty file, or a failed parse, keeps
        /// whatever config is already held. Only when none exists yet does the finally block create
        /// defaults and try to save them. Each load also calls InitHotkey, so hotkey setup is
        /// retried until the main window is ready.
        /// </summary>
        private Task UpdateBoostConfig()
        {
            return Task.Run(() =>
                {
                    lock (this.fileObj)
                    {
                        try
                        {
                            string xml = StorageService.GetFile(StorageFolders.ApplicationData, "BoostConfig.xml");
                            if (!string.IsNullOrEmpty(xml))
                            {
                                this.boostConfig = UtilityHelper.Deserialize<BoostConfig>(xml);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogService.Error("UpdateBoostConfig failed" + ex.Message + ex.StackTrace);
                        }
                        finally
                        {
                            if (this.boostConfig == null)
                            {
                                this.boostConfig = new BoostConfig();
                                // The default hotkeys are stored as the strings
                                // HotkeyService.IsSameKey compares against, and auto-boost starts
                                // enabled.
                                this.boostConfig.StartBoostHotkey = "3+66";
                                this.boostConfig.StartResoteHotkey = "3+82";
                                this.boostConfig.ExitVisualDesktopHotkey = "1+123";
                                this.boostConfig.IsAutoBoost = true;

                                string xml = UtilityHelper.Serialize<BoostConfig>(this.boostConfig);
                                // TrySaveFile's result is ignored; the defaults stay in memory
                                // even if the write fails.
                                StorageService.TrySaveFile(StorageFolders.ApplicationData, "BoostConfig.xml", xml, true);
                            }

                            this.InitHotkey(); 
                        }
                    }
                });
        }

        /// <summary>
        /// Writes the held config under fileObj; BoostConfigChangedEvent is raised only after
        /// SaveFile returns without throwing, and StartBoost passes false to skip it. Errors are
        /// logged, not rethrown.
        /// </summary>
        private Task SaveBoostConfig(bool raiseEvent = true)
        {
            return Task.Run(() =>
            {
                lock (this.fileObj)
                {
                    try
                    {
                        if (this.boostConfig != null)
                        {
                            string xml = UtilityHelper.Serialize<BoostConfig>(this.boostConfig);
                            StorageService.SaveFile(StorageFolders.ApplicationData, "BoostConfig.xml", xml, true);

                            if (raiseEvent)
                            {
                                this.RaiseBoostConfigChangedEvent(this.boostConfig);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error("SaveBoostConfig failed:" + ex.Message + ex.StackTrace);
                    }
                }
            });
        }

        #endregion // Inner methods

        #region Handlers
        /// <summary>
        /// Called by the native module with six progress counters. They are passed to subscribers
        /// with the current state attached, so progress reports can be told apart by task state.
        /// </summary>
        private void HandleBoostProgressChanged(int progressPercentage, int currentFreedRAM, int currentOptimizedProcessesCount,
            int totalOptimizedProcessesCount, int currentSuspendedProcessesCount,
            int totalSuspendedProcessesCount)
        {
            BoostProcessData data = new BoostProcessData(
                                    progressPercentage, currentFreedRAM, currentOptimizedProcessesCount,
                                    totalOptimizedProcessesCount, currentSuspendedProcessesCount, totalSuspendedProcessesCount);
            data.TaskState = state;
            this.RaiseBoostProcessChangedEvent(data);
        }

        /// <summary>
        /// Ignored while locked or before a config exists. The three checks are independent and
        /// read state at press time, so a key acts only in its matching state even if it is still
        /// registered. StartBoost and StartRestore are not awaited; their own catches log failures.
        /// </summary>
        private void HotkeyService_HotKeyDown(object sender, Hotkey e)
        {
            if (this.isHotkeyLocked || this.boostConfig == null)
                return;

            HotkeyService.TransferToString(e.ModifierKeys, e.Key);
            
            if (HotkeyService.IsSameKey(this.boostConfig.StartBoostHotkey, e.ModifierKeys, e.Key)
                && state == TaskStates.Ready)
            {
                try
                {
                    var boosterStartBoostEvent = EventService.GetEvent<BoosterStartBoostEvent>();
                    boosterStartBoostEvent?.Publish(new BoostStartData() { Trigger = BoostActionTriggerSources.Hotkey });
                }
                catch (Exception ex)
                {
                    LogService.Error("record Boost Start error:" + ex.Message + ex.StackTrace);
                }

                // Boosts with isLaunchGame false and without hiding the window, so items 1 and 5
                // are switched off if they were on.
                this.StartBoost(false, false);                
            }

            if (HotkeyService.IsSameKey(this.boostConfig.StartResoteHotkey, e.ModifierKeys, e.Key)
                && state == TaskStates.Completed)
            {
                try
                {
                    var boosterStartRestoreEvent = EventService.GetEvent<BoosterStartRestoreEvent>();
                    boosterStartRestoreEvent?.Publish(BoostActionTriggerSources.Hotkey);
                }
                catch (Exception ex)
                {
                    LogService.Error("record restore Start error:" + ex.Message + ex.StackTrace);
                }

                this.StartRestore();                
            }

            // Handled in any state here, though ResetHotKey registers this key only in Completed
            // with the game desktop enabled.
            if (HotkeyService.IsSameKey(this.boostConfig.ExitVisualDesktopHotkey, e.ModifierKeys, e.Key))
            {
                this.ExitGameVisualDesk();
            }
        }

        /// <summary>
        /// Disposes before logging, so the shutdown message is written after the native module has
        /// been released.
        /// </summary>
        private void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            this.Dispose();
            LogService.Info("pc shut down");
        }

        #endregion // Handlers

        #endregion // Methods
    }
}
