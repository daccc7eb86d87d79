/*
 * Backs a page that lists programs for defragmentation and lets the user add, remove, defragment
 * and stop them through IDefragService. Each of the six commands has its own busy flag, which is
 * set before its service call and cleared in a finally block, so that command is disabled while it
 * runs. OnNavigatedTo copies the service's items into Datas from a background task, reads the task
 * state and subscribes to four service events. OnNavigatedFrom sets isReleased and unsubscribes.
 * The event handlers keep Datas matched to the service by TargetPath, refresh canDefragCount and
 * re-evaluate every command, so DefragAll stays disabled until OnNavigatedTo has read a count
 * above zero.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Booster;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Toolkit.Interactivity;
using Ixtelin.Toolkit.Controls;
using Ixtelin.Toolkit.Language;
using IWshRuntimeLibrary;

namespace MelraZo.Modules.Booster.ViewModels
{
    /// <summary>
    /// Defrag页面的ViewModel
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DefragViewModel : PageBase
    {
        #region Variables

        //相关的服务
        private IDefragService service;

        //当前可进行碎片整理的数量
        private int canDefragCount = 0;

        //是否已释放
        private bool isReleased = false;

        #endregion

        /// <summary>
        /// 构造函数  
        /// </summary>
        [ImportingConstructor]
        public DefragViewModel(IDefragService service)
        {
            // Datas exists from construction, so bindings and the loading task in OnNavigatedTo
            // always have a collection to add to; every command sends its work through the
            // injected service.
            this.Datas = new ObservableCollection<DefragItem>();
            this.service = service;
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string DatasPropertyName = "Datas";

        // 当前的显示数据集合
        private ObservableCollection<DefragItem> _datas;

        // 数据访问锁
        private object dataObj = new object();

        /// <summary>
        /// 获取或设置的Datas
        /// </summary>
        public ObservableCollection<DefragItem> Datas
        {
            get
            {
                return _datas;
            }

            set
            {
                // The check compares references, so assigning the same instance raises no
                // PropertyChanged, while a new collection with the same contents still does.
                if (_datas == value)
                {
                    return;
                }

                _datas = value;
                OnPropertyChanged(DatasPropertyName);
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string StatePropertyName = "State";

        // 当前任务状态
        private TaskStates _state = TaskStates.Ready;

        /// <summary>
        /// 获取或设置的State
        /// </summary>
        public TaskStates State
        {
            get
            {
                return _state;
            }

            set
            {
                // CanDefrag, CanDefragAll, CanStopDefrag and CanStopAll all read State, but this
                // setter only raises PropertyChanged; callers that change State must also call
                // RaiseCanExecuteChanged, as OnDefragTaskStateChanged does.
                if (_state == value)
                {
                    return;
                }

                _state = value;
                OnPropertyChanged(StatePropertyName);
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string IsDuringDefragPropertyName = "IsDuringDefrag";

        // 是否正在执行
        private bool _isDuringDefrag = false;

        /// <summary>
        /// 获取的IsDuringDefrag
        /// </summary>
        public bool IsDuringDefrag
        {
            // The property has only a getter; changes go through SetIsDuringDefrag so the field,
            // the command's enabled state and the binding are updated together.
            get
            {
                return _isDuringDefrag;
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string DefragCommandPropertyName = "DefragCommand";

        // 命令对象
        private DelegateCommand<DefragItem> _defragCommand;

        /// <summary>
        /// 获得COMMAND命令
        /// </summary>
        public ICommand DefragCommand
        {
            get
            {
                // The command is created on first read. The Raise helpers therefore check for
                // null, because before the view binds there is nothing to notify.
                if (_defragCommand == null)
                {
                    _defragCommand = new DelegateCommand<DefragItem>(Defrag, CanDefrag);
                }
                return _defragCommand;
            }
        }

        /// <summary>
        /// Defrag个条目的碎片
        /// </summary>
        /// <param name="e"></param>
        private void Defrag(DefragItem e)
        {
            // The service call runs synchronously on the thread that executes the command, and the
            // flag is true only for its duration. Exceptions are logged and not rethrown, and the
            // finally block clears the flag even after a failure.
            try
            {
                this.SetIsDuringDefrag(true);

                this.service.Defrag(e);
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Defrag failed:{0}{1}", ex.Message, ex.StackTrace), "Defrag");
            }
            finally
            {
                this.SetIsDuringDefrag(false);
            }
        }

        /// <summary>
        /// 是否能执行碎片整理
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool CanDefrag(DefragItem e)
        {
            // The item argument is ignored, so the same answer applies to every row. For example,
            // State Ready and no call in progress gives true, while State Processing gives false
            // whatever the flag.
            return !_isDuringDefrag && State != TaskStates.Processing;
        }

        /// <summary>
        /// 设置IsDefrag，控制命令
        /// </summary>
        /// <param name="isDuring"></param>
        private void SetIsDuringDefrag(bool isDuring)
        {
            // The field is set before CanExecuteChanged is raised, so that CanDefrag, when it is
            // re-queried, sees the new value.
            this._isDuringDefrag = isDuring;
            this.RaiseDefragCanExecuteChanged();

            base.OnPropertyChanged(IsDuringDefragPropertyName);
        }

        /// <summary>
        /// 触发DefragCommand的可执行状态改变事件
        /// </summary>
        private void RaiseDefragCanExecuteChanged()
        {
            // Nothing needs notifying until the view has read DefragCommand and created it.
            if (_defragCommand != null)
            {
                _defragCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string IsDuringDefragAllPropertyName = "IsDuringDefragAll";

        // 是否正在执行
        private bool _isDuringDefragAll = false;

        /// <summary>
        /// 获取的IsDuringDefragAll
        /// </summary>
        public bool IsDuringDefragAll
        {
            get
            {
                return _isDuringDefragAll;
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string DefragAllCommandPropertyName = "DefragAllCommand";

        // 命令对象
        private DelegateCommand _defragAllCommand;

        /// <summary>
        /// 获得COMMAND命令
        /// </summary>
        public ICommand DefragAllCommand
        {
            get
            {
                if (_defragAllCommand == null)
                {
                    _defragAllCommand = new DelegateCommand(DefragAll, CanDefragAll);
                }
                return _defragAllCommand;
            }
        }

        /// <summary>
        /// DefragAll碎片整理
        /// </summary>
        private void DefragAll()
        {
            // Null is passed rather than an item; this is the only difference from Defrag in how
            // the service is called.
            try
            {
                this.SetIsDuringDefragAll(true);

                this.service.Defrag(null);
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("DefragAll failed:{0}{1}", ex.Message, ex.StackTrace), "DefragAll");
            }
            finally
            {
                this.SetIsDuringDefragAll(false);
            }
        }

        /// <summary>
        /// 是否能执行碎片整理
        /// </summary>
        /// <returns></returns>
        private bool CanDefragAll()
        {
            // Unlike CanDefrag, this method requires State to be exactly Ready and at least one
            // supported item. For example, Ready with canDefragCount 0 gives false, and Ready with
            // 3 gives true. canDefragCount starts at 0 and changes only in UpdateCanDefagCount.
            return !_isDuringDefragAll && State == TaskStates.Ready && canDefragCount > 0;
        }

        /// <summary>
        /// 设置IsDefragAll，控制命令
        /// </summary>
        /// <param name="isDuring"></param>
        private void SetIsDuringDefragAll(bool isDuring)
        {
            // As with the other setters, the field is updated before the command is re-queried.
            this._isDuringDefragAll = isDuring;
            this.RaiseDefragAllCanExecuteChanged();

            base.OnPropertyChanged(IsDuringDefragAllPropertyName);
        }

        /// <summary>
        /// 触发DefragAllCommand的可执行状态改变事件
        /// </summary>
        private void RaiseDefragAllCanExecuteChanged()
        {
            if (_defragAllCommand != null)
            {
                _defragAllCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string IsDuringStopDefragPropertyName = "IsDuringStopDefrag";

        // 是否正在执行
        private bool _isDuringStopDefrag = false;

        /// <summary>
        /// 获取的IsDuringStopDefrag
        /// </summary>
        public bool IsDuringStopDefrag
        {
            get
            {
                return _isDuringStopDefrag;
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string StopDefragCommandPropertyName = "StopDefragCommand";

        // 命令对象
        private DelegateCommand<DefragItem> _stopDefragCommand;

        /// <summary>
        /// 获得COMMAND命令
        /// </summary>
        public ICommand StopDefragCommand
        {
            get
            {
                if (_stopDefragCommand == null)
                {
                    _stopDefragCommand = new DelegateCommand<DefragItem>(StopDefrag, CanStopDefrag);
                }
                return _stopDefragCommand;
            }
        }

        /// <summary>
        /// StopDefrag的定义
        /// </summary>
        /// <param name="e"></param>
        private void StopDefrag(DefragItem e)
        {
            // This mirrors Defrag, but calls StopDefrag on the service for the given item and uses
            // its own busy flag.
            try
            {
                this.SetIsDuringStopDefrag(true);

                this.service.StopDefrag(e);
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("StopDefrag failed:{0}{1}", ex.Message, ex.StackTrace), "StopDefrag");
            }
            finally
            {
                this.SetIsDuringStopDefrag(false);
            }
        }

        /// <summary>
        /// 是否能执行StopDefrag
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        private bool CanStopDefrag(DefragItem e)
        {
            // This is the inverse of CanDefrag on State: stopping is enabled only while the task
            // reports Processing. The item argument is ignored.
            return !_isDuringStopDefrag && State == TaskStates.Processing;
        }

        /// <summary>
        /// 设置IsStopDefrag，控制命令
        /// </summary>
        /// <param name="isDuring"></param>
        private void SetIsDuringStopDefrag(bool isDuring)
        {
            this._isDuringStopDefrag = isDuring;
            this.RaiseStopDefragCanExecuteChanged();

            base.OnPropertyChanged(IsDuringStopDefragPropertyName);
        }

        /// <summary>
        /// 触发StopDefragCommand的可执行状态改变事件
        /// </summary>
        private void RaiseStopDefragCanExecuteChanged()
        {
            if (_stopDefragCommand != null)
            {
                _stopDefragCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string IsDuringStopAllPropertyName = "IsDuringStopAll";

        // 是否正在执行
        private bool _isDuringStopAll = false;

        /// <summary>
        /// 获取的IsDuringStopAll
        /// </summary>
        public bool IsDuringStopAll
        {
            get
            {
                return _isDuringStopAll;
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string StopAllCommandPropertyName = "StopAllCommand";

        // 命令对象
        private DelegateCommand _stopAllCommand;

        /// <summary>
        /// 获得COMMAND命令
        /// </summary>
        public ICommand StopAllCommand
        {
            get
            {
                if (_stopAllCommand == null)
                {
                    _stopAllCommand = new DelegateCommand(StopAll, CanStopAll);
                }
                return _stopAllCommand;
            }
        }

        /// <summary>
        /// StopAll的定义
        /// </summary>
        private void StopAll()
        {
            // The same pattern as StopDefrag, except that null is passed instead of an item.
            try
            {
                this.SetIsDuringStopAll(true);

                this.service.StopDefrag(null);
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("StopAll failed:{0}{1}", ex.Message, ex.StackTrace), "StopAll");
            }
            finally
            {
                this.SetIsDuringStopAll(false);
            }
        }

        /// <summary>
        /// 是否能执行StopAll
        /// </summary>
        /// <returns></returns>
        private bool CanStopAll()
        {
            // The condition matches CanStopDefrag apart from the busy flag checked, so both stop
            // commands enable and disable together when State changes.
            return !_isDuringStopAll && State == TaskStates.Processing;
        }

        /// <summary>
        /// 设置IsStopAll，控制命令
        /// </summary>
        /// <param name="isDuring"></param>
        private void SetIsDuringStopAll(bool isDuring)
        {
            this._isDuringStopAll = isDuring;
            this.RaiseStopAllCanExecuteChanged();

            base.OnPropertyChanged(IsDuringStopAllPropertyName);
        }

        /// <summary>
        /// 触发StopAllCommand的可执行状态改变事件
        /// </summary>
        private void RaiseStopAllCanExecuteChanged()
        {
            if (_stopAllCommand != null)
            {
                _stopAllCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string IsDuringRemovePropertyName = "IsDuringRemove";

        // 是否正在执行
        private bool _isDuringRemove = false;

        /// <summary>
        /// 获取的IsDuringRemove
        /// </summary>
        public bool IsDuringRemove
        {
            get
            {
                return _isDuringRemove;
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string RemoveCommandPropertyName = "RemoveCommand";

        // 命令对象
        private DelegateCommand<DefragItem> _removeCommand;

        /// <summary>
        /// 获得COMMAND命令
        /// </summary>
        public ICommand RemoveCommand
        {
            get
            {
                if (_removeCommand == null)
                {
                    _removeCommand = new DelegateCommand<DefragItem>(Remove, CanRemove);
                }
                return _removeCommand;
            }
        }

        /// <summary>
        /// 移除碎片整理项
        /// </summary>
        /// <param name="e"></param>
        private void Remove(DefragItem e)
        {
            // The confirmation's callback and the outer finally are independent: an exception
            // thrown inside the async callback is caught there and never reaches the outer catch.
            try
            {
                this.SetIsDuringRemove(true);

                if (e != null)
                {
                    // The dialog callback runs after the user answers. The service call is awaited
                    // there, so it has its own try and catch. The finally block below
                    // clears IsDuringRemove when the dialog returns, before the deletion itself
                    // finishes. A null item does nothing.
                    MelraZoMessageBox.Show(new Confirmation()
                    {
                        Title = LanguageService.GetText("Games_RemoveFromList", TextCases.Upper),
                        Content = LanguageService.GetText("Games_RemoveGameTip"),
                    }, async (c) =>
                    {
                        // A cancelled or dismissed confirmation leaves the item and the list
                        // unchanged.
                        if (c.Confirmed)
                        {
                            try
                            {
                                // This method never edits Datas itself; rows leave the list only
                                // through OnDefragItemDeleted.
                                await this.service.DeleteDefragItem(e);
                            }
                            catch (Exception ex)
                            {
                                LogService.Error(string.Format("Remove failed:{0}{1}", ex.Message, ex.StackTrace), "Remove");
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Remove failed:{0}{1}", ex.Message, ex.StackTrace), "Remove");
            }
            finally
            {
                this.SetIsDuringRemove(false);
            }
        }

        /// <summary>
        /// 是否能执行移除
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanRemove(DefragItem obj)
        {
            // Removal ignores State, so it stays enabled during a Processing task. Only an
            // overlapping Remove disables it.
            return !_isDuringRemove;
        }

        /// <summary>
        /// 设置IsRemove，控制命令
        /// </summary>
        /// <param name="isDuring"></param>
        private void SetIsDuringRemove(bool isDuring)
        {
            this._isDuringRemove = isDuring;
            this.RaiseRemoveCanExecuteChanged();

            base.OnPropertyChanged(IsDuringRemovePropertyName);
        }

        /// <summary>
        /// 触发RemoveCommand的可执行状态改变事件
        /// </summary>
        private void RaiseRemoveCanExecuteChanged()
        {
            if (_removeCommand != null)
            {
                _removeCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string IsDuringAddPropertyName = "IsDuringAdd";

        // 是否正在执行
        private bool _isDuringAdd = false;

        /// <summary>
        /// 获取的IsDuringAdd
        /// </summary>
        public bool IsDuringAdd
        {
            get
            {
                return _isDuringAdd;
            }
        }

        /// <summary>
        /// 属性名称，用于绑定
        /// </summary>
        public const string AddCommandPropertyName = "AddCommand";

        // 命令对象
        private DelegateCommand _addCommand;

        /// <summary>
        /// 获得COMMAND命令
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    _addCommand = new DelegateCommand(Add, CanAdd);
                }
                return _addCommand;
            }
        }

        /// <summary>
        /// 添加碎片整理项
        /// </summary>
        private void Add()
        {
            try
            {
                // The flag is set before the file dialog opens and is cleared in finally, so
                // AddCommand stays disabled for the dialog and the service call together.
                this.SetIsDuringAdd(true);

                // The filter offers .exe and .lnk files. The dialog defaults to the .exe extension
                // and starts in the 32-bit Program Files folder.
                var result = FileDialogHelper.ShowOpenFileDialog(String.Format("{0}|*.exe;*.lnk;",
                    LanguageService.GetText("Booster_Defrag_AddTitle")),
                    ".exe", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));

                // A cancelled dialog or an empty file name adds nothing and falls through to the
                // finally block.
                if (result.IsValid && !string.IsNullOrEmpty(result.FileName))
                {
                    string targetPath = result.FileName;

                    FileInfo fileInfo = new FileInfo(targetPath);
                    // The extension is lowercased before comparison, so "Game.LNK" is treated as a
                    // shortcut too. The ?? guard turns a null extension into an empty string,
                    // which simply fails the test.
                    if ((fileInfo.Extension ?? string.Empty).ToLowerInvariant() == ".lnk")
                    {
                        WshShell shell = new WshShell();
                        // The Windows Script Host shortcut object reads the existing .lnk file.
                        // Its TargetPath replaces the chosen path, so a shortcut to
                        // C:\Games\Game.exe is stored as that exe.
                        targetPath = ((IWshShortcut)shell.CreateShortcut(targetPath)).TargetPath;
                    }

                    // Name is the resolved file name without its extension, so C:\Games\Game.exe
                    // becomes "Game". TargetPath is the key that GetItem uses to match rows.
                    DefragItem item = new DefragItem()
                    {
                        Name = Path.GetFileNameWithoutExtension(targetPath),
                        TargetPath = targetPath,
                    };

                    // Datas is not touched here; rows are added only by OnDefragItemAdded, which
                    // skips a TargetPath already present.
                    service.AddDefragItem(item);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(string.Format("Add failed:{0}{1}", ex.Message, ex.StackTrace), "Add");
            }
            finally
            {
                this.SetIsDuringAdd(false);
            }
        }

        /// <summary>
        /// 是否能执行添加
        /// </summary>
        /// <returns></returns>
        private bool CanAdd()
        {
            return !_isDuringAdd;
        }

        /// <summary>
        /// 设置IsAdd，控制命令
        /// </summary>
        /// <param name="isDuring"></param>
        private void SetIsDuringAdd(bool isDuring)
        {
            this._isDuringAdd = isDuring;
            this.RaiseAddCanExecuteChanged();

            base.OnPropertyChanged(IsDuringAddPropertyName);
        }

        /// <summary>
        /// 触发AddCommand的可执行状态改变事件
        /// </summary>
        private void RaiseAddCanExecuteChanged()
        {
            if (_addCommand != null)
            {
                _addCommand.RaiseCanExecuteChanged();
            }
        }

        #region Event & Subscribe

        /// <summary>
        /// 导航到当前页面
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The items are fetched synchronously here, but they are copied into Datas on a
            // background task, so the rest of this method runs before the list is filled.
            base.OnNavigatedTo(navigationContext);

            var items = this.service.GetDefragItems();

            if (items != null && items.Count > 0)
            {
                // The task is not awaited. Each item is added on the UI dispatcher with a 50 ms
                // pause, so rows appear one by one; 20 items take about one second. isReleased is
                // checked before each item, so leaving the page stops further adds.
                Task.Run(async () =>
                {
                    var dispatcher = System.Windows.Application.Current.Dispatcher;

                    foreach (var item in items)
                    {
                        if (isReleased)
                        {
                            // 已经从当前页面离开，退出线程
                            return;
                        }

                        dispatcher.Invoke(() =>
                        {
                            // The loader shares dataObj with the event handlers, so its adds do
                            // not interleave with their lookups and changes. It does not check for
                            // duplicate TargetPaths.
                            lock (this.dataObj)
                            {
                                this.Datas.Add(item);
                            }
                        });

                        await Task.Delay(50);
                    }
                });
            }

            // State, the event subscriptions and the count are set up with an empty list too, so
            // the first item added on this page shows up.
            this.State = this.service.GetState();

            // The added event is subscribed without a thread option, so its handler marshals to
            // the UI thread itself; the other three events are delivered on the UI thread.
            this.SubscribeDefragItemAddedEvent();
            this.SubscribeDefragItemDeletedEvent();
            this.SubscribeDefragItemSettingChangedEvent();
            this.SubscribeDefragTaskStateChangedEvent();

            // The count is read after subscribing, so CanDefragAll can become true the next time
            // the commands are re-queried.
            this.UpdateCanDefagCount();
        }

        /// <summary>
        /// 离开当前页面
        /// </summary>
        /// <param name="navigationContext"></param>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // isReleased is set before anything else, so the loading task stops at its next check,
            // even between two delayed adds.
            isReleased = true;

            base.OnNavigatedFrom(navigationContext);

            // Each unsubscribe matches a subscribe in OnNavigatedTo; without them, service events
            // would keep updating this instance after the page is left.
            this.UnSubscribeDefragItemAddedEvent();
            this.UnSubscribeDefragItemDeletedEvent();
            this.UnSubscribeDefragItemSettingChangedEvent();
            this.UnSubscribeDefragTaskStateChangedEvent();
        }

        /// <summary>
        /// 获取指定目标路径的item
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private DefragItem GetItem(string path)
        {
            // A linear, case-sensitive search: "C:\A.exe" and "c:\a.exe" count as different items.
            // The first match is returned, or null if there is none. The callers hold dataObj
            // while they use it.
            return this.Datas.FirstOrDefault(item => item.TargetPath == path);
        }

        /// <summary>
        /// 更新当前可进行碎片整理的数量
        /// </summary>
        private void UpdateCanDefagCount()
        {
            // The count comes from the service rather than from Datas, and only CanDefragAll reads
            // it.
            canDefragCount = service.GetSupportedDefragItemCount();
        }

        /// <summary>
        /// 订阅DefragItemAddedEvent事件
        /// </summary>
        private void SubscribeDefragItemAddedEvent()
        {
            EventService.GetEvent<DefragItemAddedEvent>().Subscribe(OnDefragItemAdded);
        }

        /// <summary>
        /// 取消订阅DefragItemAddedEvent事件
        /// </summary>
        private void UnSubscribeDefragItemAddedEvent()
        {
            EventService.GetEvent<DefragItemAddedEvent>().Unsubscribe(OnDefragItemAdded);
        }

        /// <summary>
        /// DefragItemAdded事件方法
        /// </summary>
        /// <param name="item"></param>
        private async void OnDefragItemAdded(DefragItem item)
        {
            // The duplicate check and the add happen under one lock. Dispatcher.Invoke moves the
            // add to the UI thread because this event's subscription uses no thread option.
            lock (this.dataObj)
            {
                if (this.GetItem(item.TargetPath) == null)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        this.Datas.Add(item);
                    });
                }
            }

            // After the 50 ms pause, the supported count is re-read and all six commands are
            // re-queried, so DefragAll can become enabled once the first supported item arrives.
            await Task.Delay(50);

            UpdateCanDefagCount();
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 订阅DefragItemDeletedEvent事件
        /// </summary>
        private void SubscribeDefragItemDeletedEvent()
        {
            // UIThread delivery lets the handler change Datas directly, without the dispatcher.
            EventService.GetEvent<DefragItemDeletedEvent>().Subscribe(OnDefragItemDeleted, ThreadOption.UIThread);
        }

        /// <summary>
        /// 取消订阅DefragItemDeletedEvent事件
        /// </summary>
        private void UnSubscribeDefragItemDeletedEvent()
        {
            EventService.GetEvent<DefragItemDeletedEvent>().Unsubscribe(OnDefragItemDeleted);
        }

        /// <summary>
        /// DefragItemDeleted事件方法
        /// </summary>
        /// <param name="item"></param>
        private void OnDefragItemDeleted(DefragItem item)
        {
            // The row is found by TargetPath rather than by reference, because the event's item
            // need not be the instance held in Datas. An unknown path removes nothing, but the
            // count and commands are still refreshed.
            lock (this.dataObj)
            {
                var fItem = this.GetItem(item.TargetPath);

                if (fItem != null)
                {
                    this.Datas.Remove(fItem);
                }
            }

            UpdateCanDefagCount();
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 订阅DefragItemSettingChangedEvent事件
        /// </summary>
        private void SubscribeDefragItemSettingChangedEvent()
        {
            EventService.GetEvent<DefragItemSettingChangedEvent>().Subscribe(OnDefragItemSettingChanged, ThreadOption.UIThread);
        }

        /// <summary>
        /// 取消订阅DefragItemSettingChangedEvent事件
        /// </summary>
        private void UnSubscribeDefragItemSettingChangedEvent()
        {
            EventService.GetEvent<DefragItemSettingChangedEvent>().Unsubscribe(OnDefragItemSettingChanged);
        }

        /// <summary>
        /// DefragItemSettingChanged事件方法
        /// </summary>
        /// <param name="item"></param>
        private void OnDefragItemSettingChanged(DefragItem item)
        {
            lock (this.dataObj)
            {
                var fItem = this.GetItem(item.TargetPath);
                if (fItem != null)
                {
                    // The existing row object stays in Datas and is updated from the event's item
                    // instead of being replaced, so its position in the list is kept.
                    fItem.Update(item);
                }
            }

            // A setting change can alter how many items the service supports, so the count and
            // DefragAll's enabled state are refreshed afterwards.
            UpdateCanDefagCount();
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 订阅DefragTaskStateChangedEvent事件
        /// </summary>
        private void SubscribeDefragTaskStateChangedEvent()
        {
            EventService.GetEvent<DefragTaskStateChangedEvent>().Subscribe(OnDefragTaskStateChanged, ThreadOption.UIThread);
        }

        /// <summary>
        /// 取消订阅DefragTaskStateChangedEvent事件
        /// </summary>
        private void UnSubscribeDefragTaskStateChangedEvent()
        {
            EventService.GetEvent<DefragTaskStateChangedEvent>().Unsubscribe(OnDefragTaskStateChanged);
        }

        /// <summary>
        /// DefragTaskStateChanged事件方法
        /// </summary>
        /// <param name="state"></param>
        private void OnDefragTaskStateChanged(TaskStates state)
        {
            // State is assigned first because four of the CanExecute checks read it; re-querying
            // before the assignment would evaluate the old state.
            this.State = state;

            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 触发包括Remove、Start、Stop等一系列命令的可执行状态改变事件
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            // Re-queries all six commands. Each helper skips a command that has not yet been
            // created, so this is harmless to call before the view binds.
            RaiseAddCanExecuteChanged();
            RaiseDefragCanExecuteChanged();
            RaiseRemoveCanExecuteChanged();
            RaiseStopDefragCanExecuteChanged();
            RaiseStopAllCanExecuteChanged();
            RaiseDefragAllCanExecuteChanged();
        }

        #endregion
    }
}
