/*
 * Wraps a native tweak library behind a shared service that keeps an in-memory list of TweakItem
 * objects rebuilt from the library's XML data. Callers read, select, edit, apply, import, export
 * and restore tweaks, and each change is pushed to the library and then reloaded into the list.
 * Init loads the native module against a database file once, under initObj. The list is guarded by
 * itemsObj, and the isCustom flag decides which value each item's HasBeenTweaked is compared
 * against. SetTaskState turns Ready or Completed requests into a state derived from those flags
 * and publishes it as an event.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.ComponentModel.Composition;
using MelraZo.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Booster;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Services.Booster.Model;
using MelraZo.Common.Events;

#endregion

namespace MelraZo.Services.Booster
{
    /// <summary>
    /// 系统加速
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ITweakService))]
    public class TweakService : BoostServiceBase, ITweakService
    {
        /// <summary>
        /// 初始分配缓冲大小
        /// </summary>
        private readonly int DEFAULT_BUFFER_SIZE = 200 * 1000;
        /// <summary>
        /// 锁
        /// <remarks>初始化锁</remarks>
        /// </summary>
        private object initObj = new object();
        /// <summary>
        /// 锁
        /// <remarks>SysTweakItems队列操作锁</remarks>
        /// </summary>
        private object itemsObj = new object();

        /// <summary>
        /// 系统加速器项
        /// </summary>
        private List<TweakItem> items;

        /// <summary>
        /// 状态
        /// </summary>
        private TaskStates State;

        /// <summary>
        /// Service是否已经被初始化
        /// </summary>
        private bool IsInit;
        /// <summary>
        /// 区分是自定义的优化还是一键优化
        /// </summary>
        private bool isCustom;

        #region 构造方法

        /// <summary>
        /// The list and the Ready state are set before Init starts, because Init reaches
        /// InnerGetTweakItems and SetTaskState, which both read the items field.
        /// </summary>
        public TweakService()
        {
            this.items = new List<TweakItem>();
            this.State = TaskStates.Ready;
            // The task Init returns is not awaited, so loading runs in the background. A failure
            // is only logged and leaves IsInit false, so the next GetTweakItems, import or export
            // call tries again.
            this.Init();
        }

        #endregion

        #region ITweakService接口

        /// <summary>
        /// 检查是否已经优化
        /// </summary>
        /// <returns>true:已优化，false:未优化</returns>
        public bool CheckIfOptimized()
        {
            // Starts at false, so an exception from the native check is logged and reported as not
            // optimized instead of reaching the caller.
            bool isOptimized = false;
            try
            {
                isOptimized = this.LibCheckIfOptimised();
            }
            catch (Exception e)
            {
                LogService.Error("CheckIfOptimized failed" + e.Message + e.StackTrace, "CheckIfOptimized", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 62);
            }
            return isOptimized;
        }

        /// <summary>
        /// Service结束
        /// </summary>
        public void Dispose()
        {
            // Only the native module is freed here; the item list, State and IsInit keep their
            // current values.
            this.FreeModule();
        }

        /// <summary>
        /// 取得状态
        /// </summary>
        /// <returns></returns>
        public TaskStates GetState()
        {
            // Returns the last value written by SetTaskState, which can differ from the state a
            // method asked for.
            return this.State;
        }

        /// <summary>
        /// 取得系统加速器项
        /// </summary>
        /// <returns></returns>
        public async Task<List<TweakItem>> GetTweakItems()
        {
            // Hands back the service's own list instance. Callers therefore see later rebuilds and
            // share it with code that changes it under itemsObj.
            bool isInit = await this.Init();
            if (isInit)
            {
                return this.items;
            }
            else
            {
                LogService.Error("Get tweak items failed", "GetTweakItems", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 87);
                // When initialization fails the caller gets an exception, not an empty list.
                throw new Exception("Get tweak items failed");
            }
        }

        /// <summary>
        /// 从文件导入系统加速配置
        /// </summary>
        /// <param name="inStream">输入流</param>
        /// <returns>返回错误字符串</returns>
        public async Task<String> ImportTweakConfiguration(Stream inStream)
        {
            // Flow: ensure init, publish the import event, go to Processing, read the file, check
            // the system version, write the items to the library's database, then reload the list.
            // Returns an empty string on success or an error key otherwise.
            bool isInit = await this.Init();
            if (isInit)
            {
                try
                {
                    // A failure while publishing the event is only logged, so the import still
                    // runs.
                    var tweakImportEvent = MelraZo.Common.Events.EventService.GetEvent<TweakImportEvent>();
                    tweakImportEvent?.Publish(null);
                }
                catch (Exception ex)
                {
                    LogService.Error("record import tweak falied" + ex.Message + ex.StackTrace, "ImportTweakConfiguration", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 105);
                }
                // The finally block below always requests Completed. SetTaskState may report that
                // as Ready if any reloaded item is not yet tweaked.
                SetTaskState(TaskStates.Processing);
                try
                {
                    TweakInfomation information = UtilityHelper.Deserialize<TweakInfomation>(inStream);
                    // A file saved on a different system version is refused with the version key,
                    // and the database is not touched.
                    if (information.System == UtilityHelper.SystemVersion)
                    {
                        // Each imported item goes through TweakItemToTweak, so its bool
                        // HasBeenTweaked becomes 1 or 0 and RecommendValue is sent as ValueRecom.
                        TweakCollection tweakInfos = GetTweakItems(information.TweakItems);
                        NativeOperateResult nativeResult = this.ImportTweaksToDB(tweakInfos);
                        if (nativeResult == NativeOperateResult.Success)
                        {
                            // Reloads the list so memory matches the imported values. If the
                            // reload throws, the catch below returns the wrong-format key even
                            // though the database write succeeded.
                            this.InnerGetTweakItems();
                            return string.Empty;
                        }
                        else
                        {
                            return "Booster_Tweak_WrongFileFormat";
                        }
                    }
                    else
                    {
                        return "Booster_Tweak_VersionNotMatch";
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error("ImportTweakConfiguration failed: " + ex.Message + ex.StackTrace, "ImportTweakConfiguration", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 136);
                    // Any exception here, from bad XML to a failed reload, gives the same
                    // wrong-format key rather than an exception.
                    return "Booster_Tweak_WrongFileFormat";
                }
                finally
                {
                    // Runs on every return path, including the version-mismatch path, so the state
                    // never stays at Processing.
                    this.SetTaskState(TaskStates.Completed);
                }
            }
            else
            {

                LogService.Error("ImportTweakConfiguration failed", "ImportTweakConfiguration", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 148);
                throw new Exception("ImportTweakConfiguration failed");
            }
        }

        /// <summary>
        /// 导出系统加速配置到文件
        /// </summary>
        /// <param name="outStream">输出流</param>
        public async Task ExportTweakConfiguration(Stream outStream)
        {
            // Export follows the same init-and-event pattern. It then writes one serialized
            // TweakInfomation, holding the current system version and copies of every item, as a
            // single UTF-8 line.
            bool isInit = await this.Init();
            if (isInit)
            {
                try
                {
                    var tweakExportEvent = MelraZo.Common.Events.EventService.GetEvent<TweakExportEvent>();
                    tweakExportEvent?.Publish(null);
                }
                catch (Exception ex)
                {
                    LogService.Error("record export tweak falied" + ex.Message + ex.StackTrace, "ExportTweakConfiguration", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 166);
                }
                try
                {
                    // Disposing a StreamWriter built this way also closes outStream, so the caller
                    // cannot write to that stream after this call.
                    using (StreamWriter sw = new StreamWriter(outStream, Encoding.UTF8))
                    {
                        TweakInfomation information = new TweakInfomation();
                        information.System = UtilityHelper.SystemVersion;
                        TweakItems tweakItems = new TweakItems();
                        // Items are cloned under itemsObj, so serialization works on copies and a
                        // concurrent rebuild cannot change what is written.
                        lock (itemsObj)
                        {
                            foreach (TweakItem item in items)
                            {
                                TweakItem tweakItem = item.Clone();

                                tweakItems.Add(tweakItem);
                            }
                        }
                        information.TweakItems = tweakItems;
                        string infomation = UtilityHelper.Serialize<TweakInfomation>(information);
                        sw.WriteLine(infomation);
                    }
                }
                catch (Exception ex)
                {
                    string exc = "ExportTweakConfiguration failed: " + ex.Message + ex.StackTrace;
                    LogService.Error(exc, "ExportTweakConfiguration", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 195);
                    // The new exception carries the original message and stack trace as text only;
                    // the original exception is not attached as InnerException.
                    throw new Exception(exc);
                }
            }
            else
            {
                LogService.Error("ExportTweakConfiguration failed", "ExportTweakConfiguration", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 203);
                throw new Exception("ExportTweakConfiguration failed");
            }
        }

        /// <summary>
        /// 恢复到加速之前
        /// </summary>
        public Task RestoreToIxtelinDefault()
        {
            // Runs on the thread pool. It publishes the revert event, sets Processing, asks the
            // library to restore, reloads the list, waits one second and then requests Completed.
            // The one-second wait keeps Processing in place for at least that long after the
            // reload.
            return System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var revertToIxtelinDefaultEvent = MelraZo.Common.Events.EventService.GetEvent<TweakRevertToIxtelinDefaultEvent>();
                    revertToIxtelinDefaultEvent?.Publish(null);
                }
                catch (Exception ex)
                {
                    LogService.Error("record RevertToIxtelinDefault tweak falied" + ex.Message + ex.StackTrace, "RestoreToIxtelinDefault", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 221);
                }
                this.SetTaskState(TaskStates.Processing);
                this.LibRestoreToIxtelinDefault();
                // If the reload throws, the returned task faults before the delay, so the state
                // set above stays Processing.
                this.InnerGetTweakItems();
                await Task.Delay(1000);
                this.SetTaskState(TaskStates.Completed);
            });
        }

        /// <summary>
        /// 恢复到Windows默认
        /// </summary>
        public Task RestoreToWindowsDefault()
        {
            // Same shape as RestoreToIxtelinDefault, but uses the Restoring state and ends by
            // requesting Ready. SetTaskState turns that into Completed if every reloaded item
            // counts as tweaked.
            return System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    var revertToWindowsDefaultEvent = MelraZo.Common.Events.EventService.GetEvent<TweakRevertToWindowsDefaultEvent>();
                    revertToWindowsDefaultEvent?.Publish(null);
                }
                catch (Exception ex)
                {
                    LogService.Error("record RevertToWindowsDefault tweak falied" + ex.Message + ex.StackTrace, "RestoreToWindowsDefault", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 247);
                }
                this.SetTaskState(TaskStates.Restoring);
                this.LibRestoreToWindowsDefault();
                this.InnerGetTweakItems();
                await Task.Delay(1000);
                this.SetTaskState(TaskStates.Ready);
            });
        }

        /// <summary>
        /// 开始加速
        /// <remarks>
        /// 1. 后台线程运行，指定准备中<br/>
        /// 2. 如果加速失败，记录日志并抛出异常<br/>
        /// 3. 结束时候，重新设置任务状态<br/>
        /// </remarks>
        /// </summary>
        public Task StartTweak(bool isCustomMode)
        {
            // Processing is set before anything else. Any exception is held in tmpException until
            // after the delay and the final state change, and is then rethrown, so the returned
            // task faults only after the state has been reset.
            return System.Threading.Tasks.Task.Run(async () =>
            {
                this.SetTaskState(TaskStates.Processing);
                try
                {
                    var startEvent = MelraZo.Common.Events.EventService.GetEvent<TweakStartEvent>();
                    // The event carries isCustomMode, unlike the other events in this service,
                    // which publish null.
                    startEvent?.Publish(isCustomMode);
                }
                catch (Exception ex)
                {
                    LogService.Error("record start tweak falied" + ex.Message + ex.StackTrace, "StartTweak", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 275);
                }
                Exception tmpException = null;
                try
                {
                    //过滤出需要优化的项目
                    IEnumerable<TweakItem> tweakInfos = new List<TweakItem>();
                    List<string> needUpdateItemKeys = new List<string>();
                    lock (itemsObj)
                    {
                        // Where builds a deferred query. The foreach below runs it once under the
                        // lock to save the codes, and GetTweakItems runs it again afterwards.
                        tweakInfos = this.items.Where((TweakItem item) => { return item.IsSelectedForTweak; });
                        foreach (TweakItem item in tweakInfos)//保存需要优化的keys
                        {
                            // The codes are saved because InnerGetTweakItems replaces every item
                            // with a new object, which drops the selection flags. The loop after
                            // the native call uses these codes to restore the flags.
                            needUpdateItemKeys.Add(item.Code);
                        }
                    }
                    TweakCollection tweaks = this.GetTweakItems(tweakInfos);
                    if (!isCustomMode)
                    {
                        // In one-click mode each tweak's ValueNew is replaced by its recommended
                        // value before sending. In custom mode the user's ValueNew values are sent
                        // as they are.
                        tweaks.ForEach((p) => { p.ValueNew = p.ValueRecom; });
                    }
                    // Calls the private overload, which serializes the collection to a string for
                    // the library. Any result other than Success becomes an exception whose
                    // message is the result name.
                    NativeOperateResult nativeResult = this.StartTweak(tweaks);
                    if (nativeResult == NativeOperateResult.Success)
                    {
                        this.InnerGetTweakItems();

                        // The rebuilt items are new objects built without IsSelectedForTweak being
                        // set. This puts the flag back on every item whose code was selected
                        // before the run.
                        foreach (TweakItem item in this.items)
                        {
                            if (needUpdateItemKeys.Contains(item.Code))
                            {
                                //保持需要优化项目的选中标记不变
                                item.IsSelectedForTweak = true;
                            }
                        }

                    }
                    else
                    {
                        throw new Exception(nativeResult.ToString());
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error("StartTweak failed: " + ex.Message + ex.StackTrace, "StartTweak", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 315);
                    tmpException = ex;
                }
                // The delay and the Completed request run on both the success path and the failure
                // path.
                await Task.Delay(1000);
                this.SetTaskState(TaskStates.Completed);
                if (tmpException != null)
                {
                    throw tmpException;
                }
            });
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="item">参数集合</param>
        public Task UpdateTweakItem(TweakItem item)
        {
            // The matching stored item is found by Code. The library is then called with the
            // argument item, not the stored one, and only on success is ValueNew copied into the
            // stored item. An unknown code does nothing and logs nothing.
            System.Action action =
                () =>
                {
                    TweakItem updateItem = null;
                    //根据Code搜索需要修改的项目
                    lock (itemsObj)
                    {
                        updateItem = this.items.FirstOrDefault((TweakItem i) => { return i.Code == item.Code; });
                    }
                    if (updateItem != null)
                    {
                        // HasBeenTweaked sent to the library comes from the argument item,
                        // converted through TweakItemToTweak.
                        NativeOperateResult nativeResult = this.SetTweak(this.TweakItemToTweak(item));
                        if (nativeResult == NativeOperateResult.Success)
                        {
                            updateItem.ValueNew = item.ValueNew;
                            updateItem.IsSelectedForTweak = true;
                            // Clearing HasBeenTweaked means the Ready request below stays Ready,
                            // because SetTaskState finds at least one untweaked item.
                            updateItem.HasBeenTweaked = false;
                            this.SetTaskState(TaskStates.Ready);
                            // Subscribers get a clone of the stored item after its update.
                            this.RaiseItemSettingChangedEvent(updateItem);
                        }
                        else
                        {
                            // A failed write is only logged, and the returned task still completes
                            // normally.
                            LogService.Error(string.Format("Set tweak item failed : item : {0}, value : {1},result:{2}", item.ValueName, item.ValueNew, nativeResult.ToString()), "UpdateTweakItem", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 348);
                        }
                    }
                };
            return System.Threading.Tasks.Task.Run(action);
        }

        /// <summary>
        /// 更改加速器启用或者禁用
        /// </summary>
        /// <param name="item">更改信息的参数集</param>
        public Task SwitchSelectedTweakItem(TweakItem item)
        {
            // Only the in-memory selection flag changes; the library is not called. The new flag
            // is used by the next StartTweak.
            System.Action action =
                () =>
                {
                    TweakItem updateItem = null;
                    //根据Code搜索需要修改的项目
                    lock (itemsObj)
                    {
                        updateItem = this.items.FirstOrDefault((TweakItem i) => { return i.Code == item.Code; });
                    }
                    if (updateItem != null)
                    {
                        updateItem.IsSelectedForTweak = item.IsSelectedForTweak;
                        // The Ready request is re-evaluated by SetTaskState against the current
                        // HasBeenTweaked flags.
                        this.SetTaskState(TaskStates.Ready);
                        this.RaiseItemSettingChangedEvent(updateItem);
                    }
                };
            return System.Threading.Tasks.Task.Run(action);
        }

        /// <summary>
        /// 获取是否是自定义优化按钮
        /// </summary>
        public bool GetIsCustom()
        {
            return this.isCustom;
        }

        /// <summary>
        /// 修改是否是自定义优化按钮
        /// </summary>
        public void SetIsCustom(bool isCustom)
        {
            // Acts only when the mode changes, then recomputes HasBeenTweaked with the same rule
            // InnerGetTweakItems uses. For example, an item whose ValueDefault equals its
            // RecommendValue but not its ValueNew counts as tweaked in one-click mode and as
            // untweaked in custom mode.
            if (this.isCustom != isCustom)
            {
                this.isCustom = isCustom;
                foreach (TweakItem item in this.items)
                {
                    if (isCustom)
                    {
                        item.HasBeenTweaked = item.ValueDefault == item.ValueNew;
                    }
                    else
                    {
                        item.HasBeenTweaked = item.ValueDefault == item.RecommendValue;
                    }
                }
                // Recomputes Ready or Completed from the flags just set, and publishes the result.
                this.SetTaskState(TaskStates.Ready);
            }
        }

        #endregion

        #region 内部方法

        /// <summary>
        /// SysTweakService是否已经被初始化
        /// </summary>
        /// <returns></returns>
        private async Task<bool> Init()
        {
            // Runs on the thread pool. Concurrent callers queue on initObj, so only the first
            // successful caller initializes the module against SystemTweaks.db under the config
            // directory and loads the items. Later callers see IsInit set and skip straight to the
            // return.
            return await System.Threading.Tasks.Task.Run<bool>(() =>
            {
                try
                {
                    lock (this.initObj)
                    {
                        if (!this.IsInit)
                        {
                            //SysTweak.Dll初始化
                            string dbFilePath = string.Format(@"{0}\opt\SystemTweaks.db", CommonPaths.ConfigDirectory);
                            // The crash callback comes from the base class and is handed to the
                            // native module at load time.
                            NativeOperateResult ret = this.InitModule(dbFilePath, this._nativeDllCrashedCallback);
                            if (ret == NativeOperateResult.Success)
                            {
                                //从库中获取已经实现的优化项目
                                this.InnerGetTweakItems();
                                // The state is set from the freshly loaded items before IsInit is
                                // marked, so a caller that sees true also finds a filled list.
                                this.SetTaskState(TaskStates.Ready);
                                this.IsInit = true;
                            }
                            else
                            {
                                // Thrown only to reach the catch below, which logs it. The caller
                                // then gets false.
                                throw new Exception("InitModule failed" + ret.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error("Tweak service init failed:" + ex.Message + ex.StackTrace, "Init", "C:\\Development\\Bitbucket\\MelraZo\\ClientNew\\MelraZo\\Services\\MelraZo.Services.Booster\\TweakService.cs", 427);
                }

                return this.IsInit;
            });
        }

        /// <summary>
        /// 设置任务的状态，根据任务状态推送的消息
        /// </summary>
        /// <param name="state">任务状态</param>
        private void SetTaskState(TaskStates state)
        {
            // Ready and Completed are not taken literally: the result is Completed only when every
            // item has HasBeenTweaked, and Ready otherwise. For example, with three items where
            // one is false, a Completed request becomes Ready. An empty list gives Completed, and
            // other states pass through unchanged.
            if (state == TaskStates.Ready || state == TaskStates.Completed)
            {
                TaskStates needAutoChangeState = TaskStates.Completed;
                //检查是否是所有项目都已经加速
                foreach (TweakItem item in items)
                {
                    if (!item.HasBeenTweaked)
                    {
                        //如果发现未加速项就设置应该加速
                        needAutoChangeState = TaskStates.Ready;
                        break;
                    }
                }
                state = needAutoChangeState;
            }

            this.State = state;
            // The event is published on every call, even when the stored state does not change.
            this.RaiseTaskStateChangedEvent(state);
        }

        /// <summary>
        /// 获取需要优化的SysTweakItem
        /// </summary>
        /// <returns></returns>
        private TweakCollection GetTweakItems(IEnumerable<TweakItem> tweakItems)
        {
            // The local items hides the field of the same name. A new collection is built from the
            // given items, and the service list is not touched.
            TweakCollection items = new TweakCollection();
            tweakItems.ToList().ForEach(t => { items.Add(this.TweakItemToTweak(t)); });
            return items;
        }

        /// <summary>
        /// 将TweakItem转换为Tweak
        /// </summary>
        private Tweak TweakItemToTweak(TweakItem t)
        {
            // IsSelectedForTweak is not carried over. The bool flag becomes 1 or 0, and
            // RecommendValue becomes ValueRecom.
            return new Tweak()
            {
                Code = t.Code,
                Describe = t.Describe,
                HasBeenTweaked = t.HasBeenTweaked ? 1 : 0,
                ValueDefault = t.ValueDefault,
                ValueName = t.ValueName,
                ValueNew = t.ValueNew,
                ValueRecom = t.RecommendValue,
                ValueType = t.ValueType
            };
        }

        /// <summary>
        /// 取得SysTweakItem
        /// </summary>
        private void InnerGetTweakItems()
        {
            // The list is cleared inside itemsObj, as it is refilled, so no reader sees it half
            // done. If LibGetTweakItems fails, the service is left with an empty list and this
            // method throws.
            Tuple<NativeOperateResult, TweakCollection> tweaks = this.LibGetTweakItems();
            // Items are sorted by the library's HasBeenTweaked value, with 0 before 1. The loop
            // below then overwrites that flag, so the library's value only decides the order.
            if (tweaks.Item1 == NativeOperateResult.Success)
            {
                lock (itemsObj)
                {
                    this.items.Clear();
                    (from ti in tweaks.Item2 orderby ti.HasBeenTweaked ascending select ti)
                    .ToList().ForEach(t =>
                    {
                        items.Add(new TweakItem()
                        {
                            ValueType = t.ValueType,
                            ValueName = t.ValueName,
                            ValueNew = t.ValueNew,
                            RecommendValue = t.ValueRecom,
                            ValueDefault = t.ValueDefault,
                            HasBeenTweaked = t.HasBeenTweaked == 1 ? true : false,
                            Describe = t.Describe,
                            Code = t.Code
                        });
                    });

                    // Each item counts as tweaked when ValueDefault equals ValueNew in custom
                    // mode, or equals RecommendValue in one-click mode.
                    foreach (TweakItem item in this.items)
                    {
                        if (isCustom)
                        {
                            item.HasBeenTweaked = item.ValueDefault == item.ValueNew;
                        }
                        else
                        {
                            item.HasBeenTweaked = item.ValueDefault == item.RecommendValue;
                        }
                    }
                }
            }
            else
            {
                lock (itemsObj)
                {
                    this.items.Clear();
                }
                throw new Exception("LibGetTweakItems failed" + tweaks.Item1.ToString());
            }
        }

        #endregion

        #region Lib Call

        /// <summary>
        /// SysTweakDll初始化
        /// </summary>
        /// <param name="dbFilePath">数据库文件路径</param>
        /// <returns>返回枚举操作结果</returns>
        private NativeOperateResult InitModule(string dbFilePath, NativeDllCrashedCallback crashedCallBack)
        {
            return UtilityHelper.ConvertToStatusCode(TweakLib.__InitModule(dbFilePath, crashedCallBack));
        }

        /// <summary>
        /// SysTweakDll反初始化
        /// </summary>
        /// <returns>返回枚举操作结果</returns>
        private NativeOperateResult FreeModule()
        {
            return UtilityHelper.ConvertToStatusCode(TweakLib.__FreeModule());
        }

        /// <summary>
        /// 检测是否已经优化
        /// </summary>
        /// <returns></returns>
        private bool LibCheckIfOptimised()
        {
            return TweakLib.__HasBeenOptimised();

        }

        /// <summary>
        /// 系统加速器信息获取
        /// </summary>
        /// <returns>返回枚举操作结果和系统加速器项列表</returns>
        private Tuple<NativeOperateResult, TweakCollection> LibGetTweakItems()
        {
            // The native call fills the StringBuilder and gets its size by reference. If the first
            // call returns 20, the builder is cleared, resized to the size the call wrote back,
            // and the call is made once more.
            int ret = -1;
            int BufferSize = DEFAULT_BUFFER_SIZE;
            StringBuilder sb = new StringBuilder(BufferSize);
            ret = TweakLib.__GetTweakData(sb, ref BufferSize);
            string rst = string.Empty;
            if (ret == 20)
            {
                sb.Clear();
                // Setting Length grows the builder to the reported size, so its capacity is at
                // least that size for the second call.
                sb.Length = BufferSize;

                ret = TweakLib.__GetTweakData(sb, ref BufferSize);
            }
            if (ret == 0)
            {
                // The text is read only when the return is 0; otherwise rst stays empty.
                rst = UtilityHelper.ToStandardXml(sb.ToString());
            }
            //串工具层传上来的状态码，转换成业务层可以识别的状态码
            NativeOperateResult nativeRet = UtilityHelper.ConvertToStatusCode(ret);
            TweakCollection tweakinfos = null;
            if (nativeRet == NativeOperateResult.Success)
            {
                try
                {
                    tweakinfos = UtilityHelper.Deserialize<TweakCollection>(rst);
                }
                catch (Exception ex)
                {
                    // The new exception puts the raw XML in its message and attaches the
                    // original's InnerException, not the original exception itself.
                    throw new Exception(string.Format("{0}\r\nxml:\r\n{1}", ex.Message, rst), ex.InnerException);
                }
            }
            // Callers must check Item1 before using Item2, which is null whenever the result is
            // not Success.
            Tuple<NativeOperateResult, TweakCollection> rsTuple = new Tuple<NativeOperateResult, TweakCollection>(nativeRet, tweakinfos);
            return rsTuple;
        }

        /// <summary>
        /// 开始优化
        /// </summary>
        /// <returns></returns>
        private NativeOperateResult StartTweak(TweakCollection tweakItems)
        {

            // The collection crosses into the library as one serialized string.
            return UtilityHelper.ConvertToStatusCode(
                TweakLib.__StartTweak(UtilityHelper.Serialize<TweakCollection>(tweakItems)));
        }
        /// <summary>
        /// 导入优化项到数据库
        /// </summary>
        /// <param name="tweakItems"></param>
        /// <returns></returns>
        private NativeOperateResult ImportTweaksToDB(TweakCollection tweakItems)
        {
            // Uses the same serialized form as StartTweak, so an imported file's items reach the
            // library's database in the same shape.
            return UtilityHelper.ConvertToStatusCode(
                 TweakLib.__ImportTweaksToDB(UtilityHelper.Serialize<TweakCollection>(tweakItems)));
        }
        /// <summary>
        /// 恢复到加速之前
        /// </summary>
        /// <returns></returns>
        private NativeOperateResult LibRestoreToIxtelinDefault()
        {
            // The native return code is mapped to NativeOperateResult in the same way as every
            // other library call.
            return UtilityHelper.ConvertToStatusCode(TweakLib.__RestoreToBeforeOptimize());

        }
        /// <summary>
        /// 恢复到Windows默认
        /// </summary>
        /// <returns></returns>
        private NativeOperateResult LibRestoreToWindowsDefault()
        {
            return UtilityHelper.ConvertToStatusCode(TweakLib.__RestoreToWindowsDefault());
        }
        /// <summary>
        /// 设置参数
        /// </summary>
        /// <param name="value">设置参数</param>
        /// <returns></returns>
        private NativeOperateResult SetTweak(Tweak value)
        {
            // A HasBeenTweaked value of 1 is passed as true, and any other value as false.
            return UtilityHelper.ConvertToStatusCode(
                TweakLib.__SetTweakData(value.Code, value.ValueNew, value.HasBeenTweaked == 1 ? true : false));
        }

        #endregion

        #region 事件推送

        /// <summary>
        /// 推送系统加速事件
        /// </summary>
        /// <param name="item">加速项目</param>
        private void RaiseItemSettingChangedEvent(TweakItem item)
        {
            var aggregator = MelraZo.Common.Events.EventService.GetEvent<TweakItemSettingChangedEvent>();
            // Subscribers get a clone, not the object held in the service's list.
            aggregator?.Publish(item.Clone());
        }

        /// <summary>
        /// 推送加速状态改变事件
        /// </summary>
        /// <param name="state">加速行动状态</param>
        private void RaiseTaskStateChangedEvent(TaskStates state)
        {
            var aggregator = MelraZo.Common.Events.EventService.GetEvent<TweakTaskStateChangedEvent>();
            // Published on every SetTaskState call, carrying the state after Ready or Completed
            // has been re-evaluated.
            aggregator?.Publish(state);
        }

        #endregion
    }
}
