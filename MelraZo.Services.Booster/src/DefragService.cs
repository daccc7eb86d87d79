/*
 * Keeps the list of defragmentation targets that the native Defrag module reports, minus those the
 * user removed, which are saved per user in RemovedDefragItemList.xml. It runs the native
 * defragmentation on the targets one at a time. Every entry point that changes items first awaits
 * Init, which loads the removed list, starts the native module with Defrag.xml and the two
 * callbacks, then lists and filters the items; a failed Init is tried again on the next call. The
 * item list, currentItem, the stop flags and the task state are shared by callers, the run loop
 * and the native progress callback, and are changed under itemsObj. Each change is published
 * through EventService, as a clone of the item or as the new state.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Booster;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Services.Booster.Model;

#endregion

namespace MelraZo.Services.Booster
{
    /// <summary>
    /// 碎片整理
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IDefragService))]
    public class DefragService : BoostServiceBase, IDefragService
    {
        /// <summary>
        /// 初始分配缓冲大小
        /// </summary>
        private readonly int DEFAULT_BUFFER_SIZE = 200 * 1000;

        /// <summary>
        /// 初始化锁
        /// </summary>
        private object initObj = new object();

        /// <summary>
        /// 碎片整理项队列操作锁
        /// </summary>
        private object itemsObj = new object();

        /// <summary>
        /// 碎片整理项
        /// </summary>
        private List<DefragItem> items;

        /// <summary>
        /// 用户移除的碎片整理项，Defrag.dll 再次列出时不再显示
        /// </summary>
        private RemovedDefragItemList removedItems;

        /// <summary>
        /// 正在整理的项
        /// </summary>
        private DefragItem currentItem;

        /// <summary>
        /// 本次整理中被要求停止的目标，null 表示全部停止
        /// </summary>
        private List<string> stopTargets = new List<string>();

        /// <summary>
        /// Set by StopDefrag with no item; the run loop checks it before each target and leaves the
        /// loop. Cleared when a new run starts.
        /// </summary>
        private bool isStopAll;

        /// <summary>
        /// Whole-task state: Processing for the length of a run, otherwise Ready or Completed as
        /// GetTaskState derives it from the items.
        /// </summary>
        private TaskStates state;

        /// <summary>
        /// Turns true only after InitModule and the item listing have both succeeded; while it is
        /// false, each Init call starts over.
        /// </summary>
        private bool isInit;

        // Kept in a field so the native module can call it for as long as it is loaded.
        private ProgressChangedCallback _defragProgressChangedCallback;

        #region 构造方法

        public DefragService()
        {
            // The delegate exists before Init runs, since Init hands it to InitModule.
            this._defragProgressChangedCallback = HandleDefragProgressChanged;
            this.items = new List<DefragItem>();
            this.removedItems = new RemovedDefragItemList();
            this.state = TaskStates.Ready;
            // Not awaited: initialisation runs in the background and every entry point waits for it.
            this.Init();
        }

        #endregion

        #region IDefragService接口

        /// <summary>
        /// Does not wait for Init; until init has set a state from the items this is the Ready set
        /// in the constructor.
        /// </summary>
        public TaskStates GetState()
        {
            return this.state;
        }

        public void Dispose()
        {
            try
            {
                // Releases the native module; an exception from it is only logged and does not
                // leave Dispose.
                DefragLib.FreeModule();
            }
            catch (Exception ex)
            {
                LogService.Error("Defrag service dispose failed: " + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Copies of the items, taken after the service has started.
        /// </summary>
        public List<DefragItem> GetDefragItems()
        {
            // Blocks the caller until initialisation ends; if it failed, the copied list is the
            // empty one made in the constructor.
            this.Init().Wait();
            lock (this.itemsObj)
            {
                // Clones are returned so callers cannot change the objects that the run loop and
                // the progress callback update.
                return this.items.Select(item => item.Clone()).ToList();
            }
        }

        public int GetSupportedDefragItemCount()
        {
            // Does not wait for Init: before the items are listed this counts the empty
            // constructor list and returns 0.
            lock (this.itemsObj)
            {
                return CountDefragable(this.items);
            }
        }

        public Task AddDefragItem(DefragItem item)
        {
            // Runs on a pool thread; errors inside the try are logged and do not fault the
            // returned task.
            return Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (!initResult)
                {
                    LogService.Error("AddDefragItem failed: service not init");
                    return;
                }

                try
                {
                    if (item == null || string.IsNullOrEmpty(item.TargetPath))
                    {
                        return;
                    }

                    lock (this.itemsObj)
                    {
                        // Targets compare without regard to case, so C:\Game\a.exe and
                        // c:\game\A.EXE count as the same item.
                        if (FindItem(this.items, item.TargetPath) != null)
                        {
                            return;
                        }
                    }

                    Defrag defrag = new Defrag() { Name = item.Name, Target = item.TargetPath };
                    NativeOperateResult result = UtilityHelper.ConvertToStatusCode(
                        DefragLib.AddDefragItem(UtilityHelper.Serialize<Defrag>(defrag)));
                    // GameAlreadyAdded counts as success, so the item is still listed here when
                    // the native module already had it.
                    if (result != NativeOperateResult.Success && result != NativeOperateResult.GameAlreadyAdded)
                    {
                        throw new Exception(result.ToString());
                    }

                    // An item the user adds again is no longer hidden.
                    if (this.removedItems.RemoveAll(removed => IsSameTarget(removed.Target, item.TargetPath)) > 0)
                    {
                        // The shortened list is written at once so that the next Init does not
                        // hide the target again.
                        this.SaveRemovedItems();
                    }

                    // CreateItem asks the native module whether the target is on an SSD, and that
                    // sets DefragSupported.
                    DefragItem newItem = this.CreateItem(item.Name, item.TargetPath);
                    lock (this.itemsObj)
                    {
                        this.items.Add(newItem);
                    }

                    // Events follow the list change. The task state is recomputed because a new
                    // supported item in Ready turns a Completed task back to Ready.
                    this.RaiseItemAddedEvent(newItem);
                    this.UpdateTaskState();
                    this.RaiseIsAllSSDItemEvent();
                }
                catch (Exception ex)
                {
                    LogService.Error(string.Format("AddDefragItem failed: target:{0}\r\n{1}{2}", item?.TargetPath, ex.Message, ex.StackTrace));
                }
            });
        }

        public Task DeleteDefragItem(DefragItem item)
        {
            return Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (!initResult)
                {
                    LogService.Error("DeleteDefragItem failed: service not init");
                    return;
                }

                try
                {
                    DefragItem target;
                    lock (this.itemsObj)
                    {
                        // A null item throws here; the exception is caught below and only logged.
                        target = FindItem(this.items, item.TargetPath);
                    }

                    // The item being defragmented stays until its run ends.
                    if (target == null || target == this.currentItem)
                    {
                        return;
                    }

                    // The native delete comes first; if it fails, the item stays in the list and
                    // nothing is saved.
                    NativeOperateResult result = UtilityHelper.ConvertToStatusCode(DefragLib.DeleteDefragItem(target.TargetPath));
                    if (result != NativeOperateResult.Success)
                    {
                        throw new Exception(result.ToString());
                    }

                    lock (this.itemsObj)
                    {
                        this.items.Remove(target);
                    }

                    // Recorded and saved so that FilterRemoved leaves this target out when Init
                    // next lists the items.
                    this.removedItems.Add(new RemovedDefragItem() { Name = target.Name, Target = target.TargetPath });
                    this.SaveRemovedItems();

                    this.RaiseItemDeletedEvent(target);
                    // Removing the last unfinished supported item can make the rest all Completed,
                    // so the task state may switch to Completed.
                    this.UpdateTaskState();
                    this.RaiseIsAllSSDItemEvent();
                }
                catch (Exception ex)
                {
                    LogService.Error(string.Format("DeleteDefragItem failed: target:{0}\r\n{1}{2}", item?.TargetPath, ex.Message, ex.StackTrace));
                }
            });
        }

        /// <summary>
        /// One item, or with null every supported item not yet defragmented, one after the other.
        /// </summary>
        public Task Defrag(DefragItem item = null)
        {
            return Task.Run(async () =>
            {
                bool initResult = await this.Init();
                if (!initResult)
                {
                    LogService.Error("Defrag failed: service not init");
                    return;
                }

                List<DefragItem> targets;
                lock (this.itemsObj)
                {
                    // Only one run at a time.
                    if (this.state == TaskStates.Processing)
                    {
                        return;
                    }

                    // With a given item at most one target is chosen, and none when that item is
                    // on an SSD or not in the list; an empty choice ends the call without changing
                    // the state.
                    targets = SelectDefragTargets(this.items, item == null ? null : item.TargetPath);
                    if (targets.Count == 0)
                    {
                        return;
                    }

                    // Stop requests left from an earlier run are cleared. State is set to
                    // Processing in the same lock as the check above, so a later call that takes
                    // the lock sees Processing and returns.
                    this.isStopAll = false;
                    this.stopTargets.Clear();
                    this.state = TaskStates.Processing;
                }
                // Published directly: SetTaskState would find the state already Processing and
                // raise nothing.
                this.RaiseTaskStateChangedEvent(TaskStates.Processing);

                try
                {
                    foreach (DefragItem target in targets)
                    {
                        lock (this.itemsObj)
                        {
                            // A stop for the whole run ends the loop; the targets after it keep
                            // their state.
                            if (this.isStopAll)
                            {
                                break;
                            }
                            // Skips a target that was stopped before its turn, or one deleted from
                            // the list after the targets were chosen.
                            if (this.stopTargets.Contains(target.TargetPath) || !this.items.Contains(target))
                            {
                                continue;
                            }

                            // StartAt is set here so ApplyDefragResult can fall back to it when
                            // the native start time cannot be parsed.
                            target.State = TaskStates.Processing;
                            target.DefragProcess = 0;
                            target.StartAt = DateTime.Now;
                            // From here on the native progress callback writes into this target.
                            this.currentItem = target;
                        }
                        this.RaiseItemSettingChangedEvent(target);

                        // Blocks this pool thread until the native run ends or StopDefrag ends it;
                        // no lock is held meanwhile, so StopDefrag and the callback can reach the
                        // shared fields.
                        Tuple<NativeOperateResult, DefragResult> result = this.LibStartDefrag(target.TargetPath);

                        lock (this.itemsObj)
                        {
                            this.currentItem = null;
                            // A result is kept only if the native call succeeded, its XML parsed,
                            // and no stop for the run or this target came in. Otherwise the target
                            // goes back to Ready with progress 0, so a later run picks it up
                            // again.
                            if (result.Item1 == NativeOperateResult.Success && result.Item2 != null
                                && !this.isStopAll && !this.stopTargets.Contains(target.TargetPath))
                            {
                                ApplyDefragResult(target, result.Item2, DateTime.Now);
                            }
                            else
                            {
                                LogService.Error(string.Format("Defrag {0} not completed: {1}", target.TargetPath, result.Item1));
                                target.State = TaskStates.Ready;
                                target.DefragProcess = 0;
                            }
                        }
                        this.RaiseItemSettingChangedEvent(target);
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error("Defrag failed: " + ex.Message + ex.StackTrace);
                }
                finally
                {
                    // Cleared again in case an exception left the loop between setting currentItem
                    // and clearing it.
                    this.currentItem = null;
                    // isRunEnded lets UpdateTaskState replace Processing with the state derived
                    // from the items, e.g. Completed when every supported item finished, Ready
                    // when one was stopped.
                    this.UpdateTaskState(true);
                }
            });
        }

        /// <summary>
        /// With null the whole run stops; with an item only that item is stopped or skipped.
        /// </summary>
        public Task StopDefrag(DefragItem item = null)
        {
            return Task.Run(() =>
            {
                try
                {
                    bool stopCurrent;
                    lock (this.itemsObj)
                    {
                        // Outside a run the request is dropped, not kept for the next run.
                        if (this.state != TaskStates.Processing)
                        {
                            return;
                        }

                        if (item == null)
                        {
                            this.isStopAll = true;
                        }
                        else
                        {
                            // The path is recorded so the loop skips this target if it has not
                            // started, or discards its result if it is running.
                            this.stopTargets.Add(item.TargetPath);
                        }

                        // The native stop is needed only when the running target is affected; for
                        // a target still queued, the recorded path is enough.
                        stopCurrent = this.currentItem != null
                            && (item == null || IsSameTarget(this.currentItem.TargetPath, item.TargetPath));
                    }

                    if (stopCurrent)
                    {
                        // If the native stop fails, the failure is logged; the flags set above
                        // still keep the run's result from being applied.
                        NativeOperateResult result = UtilityHelper.ConvertToStatusCode(DefragLib.StopDefrag());
                        if (result != NativeOperateResult.Success)
                        {
                            throw new Exception(result.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error("StopDefrag failed: " + ex.Message + ex.StackTrace);
                }
            });
        }

        #endregion

        #region 规则

        /// <summary>
        /// Items that can be defragmented now: on a disk that supports it and not yet done.
        /// </summary>
        internal static int CountDefragable(IEnumerable<DefragItem> items)
        {
            // Example: Ready on a hard disk, Completed on a hard disk and Ready on an SSD give a
            // count of 1.
            return items.Count(item => item.DefragSupported && item.State == TaskStates.Ready);
        }

        /// <summary>
        /// Completed once every supported item is done, Ready while one is left (or none is supported).
        /// </summary>
        internal static TaskStates GetTaskState(IEnumerable<DefragItem> items)
        {
            var supported = items.Where(item => item.DefragSupported).ToList();
            // Example: two supported items both Completed plus an SSD item still in Ready give
            // Completed, since the SSD item is left out.
            if (supported.Count > 0 && supported.All(item => item.State == TaskStates.Completed))
            {
                return TaskStates.Completed;
            }

            return TaskStates.Ready;
        }

        /// <summary>
        /// True when there are items and none of them can be defragmented (all on SSD).
        /// </summary>
        internal static bool IsAllSSD(IEnumerable<DefragItem> items)
        {
            var list = items.ToList();
            return list.Count > 0 && list.All(item => !item.DefragSupported);
        }

        /// <summary>
        /// The item with the given target, or with null every supported item not yet completed.
        /// Items on SSD are never defragmented.
        /// </summary>
        internal static List<DefragItem> SelectDefragTargets(IEnumerable<DefragItem> items, string targetPath)
        {
            if (targetPath == null)
            {
                // Any state other than Completed qualifies here, not only Ready.
                return items.Where(item => item.DefragSupported && item.State != TaskStates.Completed).ToList();
            }

            // A named item is returned even when it is Completed, so a finished item can be
            // defragmented again; Take(1) keeps duplicates to a single run.
            return items.Where(item => item.DefragSupported && IsSameTarget(item.TargetPath, targetPath)).Take(1).ToList();
        }

        /// <summary>
        /// Items listed by Defrag.dll, less the ones the user removed.
        /// </summary>
        internal static List<Defrag> FilterRemoved(IEnumerable<Defrag> defrags, IEnumerable<RemovedDefragItem> removed)
        {
            // Matching ignores case: a removed target C:\A\x.exe hides a listed c:\a\X.EXE.
            return defrags.Where(defrag => !removed.Any(r => IsSameTarget(r.Target, defrag.Target))).ToList();
        }

        /// <summary>
        /// Writes a finished run into the item. Times Defrag.dll gives that cannot be read fall back
        /// to the start time kept on the item and to completedAt.
        /// </summary>
        internal static void ApplyDefragResult(DefragItem item, DefragResult result, DateTime completedAt)
        {
            DateTime time;
            int count;
            // An unparsable StartAt keeps the value set when the run began.
            if (DateTime.TryParse(result.StartAt, out time))
            {
                item.StartAt = time;
            }
            item.CompletedAt = DateTime.TryParse(result.CompletedAt, out time) ? time : completedAt;
            // Example: StartAt kept at 10:00:00 and an unreadable CompletedAt with completedAt
            // 10:05:30 give ElapsedTiem of 5 min 30 s.
            item.ElapsedTiem = item.CompletedAt - item.StartAt;
            // A count that is missing or not an integer becomes 0.
            item.TotalFileCount = int.TryParse(result.TotalFiles, out count) ? count : 0;
            item.FragmentedCountBefore = int.TryParse(result.FragmentBefore, out count) ? count : 0;
            item.FragmentedCountAfter = int.TryParse(result.FragmentAfter, out count) ? count : 0;
            // Progress is set to 100 whatever value the callback last reported.
            item.DefragProcess = 100;
            item.State = TaskStates.Completed;
        }

        private static DefragItem FindItem(IEnumerable<DefragItem> items, string targetPath)
        {
            return items.FirstOrDefault(item => IsSameTarget(item.TargetPath, targetPath));
        }

        private static bool IsSameTarget(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region 内部方法

        /// <summary>
        /// Each call queues a pool task. initObj makes concurrent calls wait, so the native module
        /// is started once after success, and every call after a failure tries the whole sequence
        /// again.
        /// </summary>
        private Task<bool> Init()
        {
            return Task.Run(() =>
            {
                try
                {
                    lock (this.initObj)
                    {
                        if (!this.isInit)
                        {
                            // Loaded before the items are listed, since InnerGetDefragItems
                            // filters with it.
                            this.removedItems = this.LoadRemovedItems();

                            // The folder is created so that InitModule gets a path whose directory
                            // exists.
                            Directory.CreateDirectory(CommonPaths.CurrentUserConfigDirectory);
                            string configFilePath = Path.Combine(CommonPaths.CurrentUserConfigDirectory, "Defrag.xml");
                            NativeOperateResult ret = UtilityHelper.ConvertToStatusCode(
                                DefragLib.InitModule(configFilePath, this._nativeDllCrashedCallback, this._defragProgressChangedCallback));
                            if (ret == NativeOperateResult.Success)
                            {
                                // isInit is set only after the listing succeeds; if the listing
                                // throws, the catch below logs it and Init returns false.
                                this.InnerGetDefragItems();
                                this.isInit = true;
                                // The state and all-SSD events are published once the items exist,
                                // giving subscribers their first values.
                                this.UpdateTaskState();
                                this.RaiseIsAllSSDItemEvent();
                            }
                            else
                            {
                                throw new Exception("InitModule failed" + ret.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error("Defrag service init failed:" + ex.Message + ex.StackTrace);
                }

                // Read after the lock, so a call that waited on another call's successful init
                // also returns true.
                return this.isInit;
            });
        }

        private void InnerGetDefragItems()
        {
            // Any failure here, including a parse exception from LibGetDefragItems, reaches the
            // catch in Init.
            Tuple<NativeOperateResult, DefragCollection> defrags = this.LibGetDefragItems();
            if (defrags.Item1 != NativeOperateResult.Success)
            {
                throw new Exception("LibGetDefragItems failed" + defrags.Item1.ToString());
            }

            List<DefragItem> newItems = new List<DefragItem>();
            // A null collection counts as empty; targets that differ only in case keep the first
            // entry.
            foreach (Defrag defrag in FilterRemoved(defrags.Item2 ?? new DefragCollection(), this.removedItems))
            {
                if (FindItem(newItems, defrag.Target) == null)
                {
                    newItems.Add(this.CreateItem(defrag.Name, defrag.Target));
                }
            }

            lock (this.itemsObj)
            {
                // The whole list is replaced under the lock, not merged.
                this.items = newItems;
            }
        }

        private DefragItem CreateItem(string name, string targetPath)
        {
            // Example: an empty name with target D:\Games\run.exe gives the name run; the cover
            // uses the target path.
            return new DefragItem()
            {
                Name = string.IsNullOrEmpty(name) ? Path.GetFileNameWithoutExtension(targetPath) : name,
                TargetPath = targetPath,
                State = TaskStates.Ready,
                DefragSupported = !this.CheckIsSSD(targetPath),
                Cover = new Cover() { exePath = targetPath }
            };
        }

        private bool CheckIsSSD(string targetPath)
        {
            NativeOperateResult result = UtilityHelper.ConvertToStatusCode(DefragLib.CheckIsSSDDevice(targetPath));
            // Only the True code counts as SSD; False or any error code leaves the item supported.
            return result == NativeOperateResult.True;
        }

        /// <summary>
        /// Sets the task state from the items, unless a run is going on (or is just ending).
        /// </summary>
        private void UpdateTaskState(bool isRunEnded = false)
        {
            TaskStates newState;
            lock (this.itemsObj)
            {
                // During a run, add and delete calls leave the state at Processing; the run's
                // finally recomputes it with isRunEnded.
                if (this.state == TaskStates.Processing && !isRunEnded)
                {
                    return;
                }
                newState = GetTaskState(this.items);
            }
            this.SetTaskState(newState);
        }

        private void SetTaskState(TaskStates state)
        {
            // Publishes only on a change, so repeated updates to the same state raise no event.
            if (this.state == state)
            {
                return;
            }

            this.state = state;
            this.RaiseTaskStateChangedEvent(state);
        }

        private RemovedDefragItemList LoadRemovedItems()
        {
            try
            {
                // A missing or unreadable file gives an empty list, so init goes on with nothing
                // hidden.
                return UtilityHelper.FileDeSerialize<RemovedDefragItemList>(this.RemovedItemsFilePath) ?? new RemovedDefragItemList();
            }
            catch (Exception ex)
            {
                LogService.Error("Load removed defrag items failed:" + ex.Message + ex.StackTrace);
                return new RemovedDefragItemList();
            }
        }

        private void SaveRemovedItems()
        {
            try
            {
                // The folder is created so the first save works; a failed save is only logged and
                // the list stays in memory.
                Directory.CreateDirectory(CommonPaths.CurrentUserConfigDirectory);
                UtilityHelper.FileSerialize(this.RemovedItemsFilePath, this.removedItems);
            }
            catch (Exception ex)
            {
                LogService.Error("Save removed defrag items failed:" + ex.Message + ex.StackTrace);
            }
        }

        private string RemovedItemsFilePath
        {
            // Per user: the path follows CommonPaths.CurrentUserConfigDirectory at each call.
            get { return Path.Combine(CommonPaths.CurrentUserConfigDirectory, "RemovedDefragItemList.xml"); }
        }

        #endregion

        #region Lib Call

        private Tuple<NativeOperateResult, DefragCollection> LibGetDefragItems()
        {
            // First try with 200000 characters.
            int bufferSize = DEFAULT_BUFFER_SIZE;
            StringBuilder sb = new StringBuilder(bufferSize);
            int ret = DefragLib.GetDefragData(sb, ref bufferSize);
            // 20: buffer too small, bufferSize holds the size needed.
            if (ret == 20)
            {
                sb.Clear();
                // Sized to the length the first call reported before calling again.
                sb.Length = bufferSize;
                ret = DefragLib.GetDefragData(sb, ref bufferSize);
            }

            NativeOperateResult nativeRet = UtilityHelper.ConvertToStatusCode(ret);
            DefragCollection defrags = null;
            if (nativeRet == NativeOperateResult.Success)
            {
                // Parsed only on success; a parse exception is not caught here.
                defrags = UtilityHelper.Deserialize<DefragCollection>(UtilityHelper.ToStandardXml(sb.ToString()));
            }
            return new Tuple<NativeOperateResult, DefragCollection>(nativeRet, defrags);
        }

        /// <summary>
        /// Runs until Defrag.dll has finished the target or StopDefrag is called.
        /// </summary>
        private Tuple<NativeOperateResult, DefragResult> LibStartDefrag(string target)
        {
            int bufferSize = DEFAULT_BUFFER_SIZE;
            StringBuilder sb = new StringBuilder(bufferSize);
            int ret = DefragLib.StartDefrag(target, sb, ref bufferSize);
            NativeOperateResult nativeRet = UtilityHelper.ConvertToStatusCode(ret);
            DefragResult result = null;
            if (nativeRet == NativeOperateResult.Success)
            {
                try
                {
                    // A parse failure is logged with the raw XML and leaves the result null, which
                    // Defrag treats as not completed.
                    result = UtilityHelper.Deserialize<DefragResult>(UtilityHelper.ToStandardXml(sb.ToString()));
                }
                catch (Exception ex)
                {
                    LogService.Error(string.Format("StartDefrag result: {0}\r\nXml: {1}\r\nException: {2}", nativeRet, sb, ex));
                }
            }
            return new Tuple<NativeOperateResult, DefragResult>(nativeRet, result);
        }

        #endregion

        #region 事件推送

        private void HandleDefragProgressChanged(int progressPercentage)
        {
            // Called by the native module during StartDefrag. currentItem is read once so that the
            // run loop clearing it cannot turn it null between the check and the use.
            DefragItem item = this.currentItem;
            if (item != null)
            {
                item.DefragProcess = progressPercentage;
                this.RaiseItemSettingChangedEvent(item);
            }
        }

        private void RaiseItemAddedEvent(DefragItem item)
        {
            // Clones are published so subscribers do not hold the live items; if EventService
            // returns no event, nothing is published.
            EventService.GetEvent<DefragItemAddedEvent>()?.Publish(item.Clone());
        }

        private void RaiseItemDeletedEvent(DefragItem item)
        {
            EventService.GetEvent<DefragItemDeletedEvent>()?.Publish(item.Clone());
        }

        private void RaiseItemSettingChangedEvent(DefragItem item)
        {
            EventService.GetEvent<DefragItemSettingChangedEvent>()?.Publish(item.Clone());
        }

        private void RaiseTaskStateChangedEvent(TaskStates state)
        {
            EventService.GetEvent<DefragTaskStateChangedEvent>()?.Publish(state);
        }

        private void RaiseIsAllSSDItemEvent()
        {
            bool isAllSSD;
            lock (this.itemsObj)
            {
                // Computed under the lock and published after it is released.
                isAllSSD = IsAllSSD(this.items);
            }
            EventService.GetEvent<DefragIsAllSSDItemEvent>()?.Publish(isAllSSD);
        }

        #endregion
    }
}
