/*
 * Backs a page that lists four groups of boost items (processes, system services, non-Windows
 * services and other items), each with selected flags, totals and selected counts. On navigation
 * it loads the CPU sleep flag and the boost config from IBoostService and fills the four
 * collections. It then subscribes to the config and list-changed events and starts a five-second
 * refresh timer. Leaving the page unsubscribes, stops the timer and clears IsInit. Toggle commands
 * flip an item's boost state through the service, and switch recommended mode off first when it is
 * on. The IsBusy flag and the SyncRefreshList lock are shared between the refreshes and the
 * toggles.
 */
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Booster;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Booster.Model;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Toolkit.Interactivity;
using System.Windows.Threading;
using MelraZo.Common.Events;
using MelraZo.Interfaces.Booster.Event;
using System.Windows;
using Ixtelin.Toolkit.Language;
using Ixtelin.Toolkit.Controls;
using MelraZo.Toolkit.ValidationRules;
using Ixtelin.Common.Hotkey;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
namespace MelraZo.Modules.Booster.ViewModels
{
    /// <summary>
    /// MEF exports the class. NonShared gives each import its own instance, so all state below
    /// belongs to one page instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BoostViewModel : PageBase
    {

        /// <summary>
        /// Set once by the importing constructor and then used for every read and write of boost
        /// state. Members call it without a null check.
        /// </summary>
        private IBoostService boostService;
        /// <summary>
        /// Interval of the refresh timer in seconds. OnNavigatedTo builds a TimeSpan of 0 hours, 0
        /// minutes and this many seconds, so 5 gives one tick every five seconds.
        /// </summary>
        readonly int TimerExecuteSpanSecond = 5;
        /// <summary>
        /// True only from the end of OnNavigatedTo until OnNavigatedFrom. The IsRecommended setter
        /// drops writes while it is false, so bindings that fire during loading cannot reach the
        /// service.
        /// </summary>
        private bool isInit;
        /// <summary>
        /// Last config from GetBoostConfig or BoostConfigChangedEvent. CheckHotkey compares against
        /// its three hotkeys and treats a null config as no conflict.
        /// </summary>
        private BoostConfig config;
        /// <summary>
        /// Created on the first navigation and reused afterwards. RefreshBoostItems stops it while
        /// a reload runs and starts it again after, so ticks cannot start a second reload in the
        /// middle of one.
        /// </summary>
        private DispatcherTimer _realtimerMonitorTimer;
       


        public bool IsInit
        {
            get { return isInit; }
            set { isInit = value; }
        }


      

        //进程
        public const string ProcessesPropertyName = "Processes";
        private ObservableCollection<BoostProcess> _processes;

        /// <summary>
        /// The four collection properties are assigned once in the constructor. Later refreshes
        /// change their contents in place and never replace them, so bound views keep the same
        /// instance.
        /// </summary>
        public ObservableCollection< BoostProcess> Processes
        {
            get { return _processes; }
            set
            {
                if (_processes == value)
                {
                    return;
                }

                _processes = value;
                OnPropertyChanged(ProcessesPropertyName);
            }
        }

        //系统服务
        public const string ServicesPropertyName = "Services";
        private ObservableCollection<BoostObject> _services;

        public ObservableCollection<BoostObject> Services
        {
            get { return _services; }
            set
            {
                if (_services == value)
                {
                    return;
                }

                _services = value;
                OnPropertyChanged(ServicesPropertyName);
            }
        }

        //第三方服务
        public const string NonWindowsServicePropertyName = "NonWindowsServices";
        private ObservableCollection<BoostObject> _nonWindowsServices;

        public ObservableCollection<BoostObject> NonWindowsServices
        {
            get { return _nonWindowsServices; }
            set
            {
                if (_nonWindowsServices == value)
                {
                    return;
                }

                _nonWindowsServices = value;
                OnPropertyChanged(NonWindowsServicePropertyName);
            }
        }

        //其他项目
        public const string OthersPropertyName = "Others";
        private ObservableCollection<BoostOther> _others;

        public ObservableCollection<BoostOther> Others
        {
            get { return _others; }
            set
            {
                if (_others == value)
                {
                    return;
                }

                _others = value;
                OnPropertyChanged(OthersPropertyName);
            }
        }


//////////////////////top 功能//////////////////////////////////////
       
        public const string IsAutoBoostEnabledPropertyName = "IsAutoBoostEnabled";
        private bool _isAutoBoostEnabled;

        public bool IsAutoBoostEnabled
        {
            get { return _isAutoBoostEnabled; }
            set
            {
                if (_isAutoBoostEnabled == value)
                {
                    return;
                }

                // Unlike the setters below, this one stores the new value before calling the
                // service. In every one of these setters a service failure is only logged, and the
                // property still reports the new value.
                _isAutoBoostEnabled = value;
                try
                {
                    boostService.SetAutoBoostEnable(value);
                }
                catch (Exception ex)
                {
                    LogService.Error("SetAutoBoostEnable" + ex.Message + ex.StackTrace);
                }

                OnPropertyChanged(IsAutoBoostEnabledPropertyName);
            }
        }

//进入桌面时停CPU休眠

        public const string IsCpuSleepModeDisabledPropertyName = "IsCpuSleepModeDisabled";
        private bool _isCpuSleepModeDisabled;

        public bool IsCpuSleepModeDisabled
        {
            get { return _isCpuSleepModeDisabled; }
            set
            {
                if (_isCpuSleepModeDisabled == value)
                {
                    return;
                }

                // OnNavigatedTo assigns the value from GetCpuSleepModeEnable through this setter.
                // A value that differs from the field is therefore also written back through
                // SetCpuSleepMode; on the first navigation the field starts false, so a true
                // result is written back.
                try
                {
                    boostService.SetCpuSleepMode(value);
                }
                catch (Exception ex)
                {
                    LogService.Error("SetCpuSleepMode" + ex.Message + ex.StackTrace);
                }
                _isCpuSleepModeDisabled = value;
    
                OnPropertyChanged(IsCpuSleepModeDisabledPropertyName);
            }
        }

        public const string StartBoostHotKeyPropertyName = "StartBoostHotKey";
        private string _startBoostHotkey;

        public string StartBoostHotKey
        {
            get { return _startBoostHotkey; }
            set
            {
                if (_startBoostHotkey == value)
                {
                    return;
                }

                // The three hotkey setters share one pattern: the service gets the new string with
                // its BoostHotkeyTypes value, a failure is logged, and the field and the change
                // notice follow regardless. SetBoostConfig writes these backing fields directly,
                // so loading a config never calls SetHotkey.
                try
                {
                    boostService.SetHotkey(BoostHotkeyTypes.Start, value);
                }
                catch (Exception ex)
                {
                    LogService.Error("SetHotkey" + ex.Message + ex.StackTrace);
                }

                _startBoostHotkey = value;
                OnPropertyChanged(StartBoostHotKeyPropertyName);
            }
        }

        public const string RestoreHotkeyPropertyName = "RestoreHotkey";
        private string _restoreHotkey;

        public string RestoreHotkey
        {
            get { return _restoreHotkey; }
            set
            {
                if (_restoreHotkey == value)
                {
                    return;
                }

                try
                {
                    boostService.SetHotkey(BoostHotkeyTypes.Restore, value);
                }
                catch (Exception ex)
                {
                    LogService.Error("SetHotkey" + ex.Message + ex.StackTrace);
                }
                _restoreHotkey = value;
                OnPropertyChanged(RestoreHotkeyPropertyName);
            }
        }

        public const string ExitVisualDesktopHotkeyPropertyName = "ExitVisualDesktopHotkey";
        private string _exitVisualDesktopHotkey;

        public string ExitVisualDesktopHotkey
        {
            get { return _exitVisualDesktopHotkey; }
            set
            {
                if (_exitVisualDesktopHotkey == value)
                {
                    return;
                }

                try
                {
                    boostService.SetHotkey(BoostHotkeyTypes.ExitVisualDesktop, value);
                }
                catch (Exception ex)
                {
                    LogService.Error("SetHotkey" + ex.Message + ex.StackTrace);
                }

                _exitVisualDesktopHotkey = value;
                OnPropertyChanged(ExitVisualDesktopHotkeyPropertyName);
            }
        }
        public const string IsRecommendedPropertyName = "IsRecommended";
        private bool _isRecommended;

        public bool IsRecommended
        {
            get { return _isRecommended; }
            set
            {
                // Writes made before IsInit is set are dropped without a change notice. Here
                // SetRecommendedBoostEnable gets a null callback, whereas the toggle commands pass
                // their toggle work as the callback.
                if (_isRecommended == value || !IsInit)
                {
                    return;
                }

                try
                {
                    boostService.SetRecommendedBoostEnable(value, null);
                }
                catch (Exception ex)
                {
                    LogService.Error("SetRecommendedBoostEnable" + ex.Message + ex.StackTrace);
                }
                _isRecommended = value;
  
                OnPropertyChanged(IsRecommendedPropertyName);
            }
        }

 
////////////////////////中间列表//////////////////////////////////////
  

        // 进程全选复选项
        public const string IsProcessesChoosedPropertyName = "IsProcessesChoosed";
        private bool _isProcessesChoosed;

        /// <summary>
        /// Each of the four ...Choosed flags is a plain notifying property. The constructor sets
        /// the process flag to true and the other three to false.
        /// </summary>
        public bool IsProcessesChoosed
        {
            get { return _isProcessesChoosed; }
            set
            {
                if (_isProcessesChoosed == value)
                {
                    return;
                }

                _isProcessesChoosed = value;
                OnPropertyChanged(IsProcessesChoosedPropertyName);
            }
        }

        // 服务全选复选项
        public const string IsServicesChoosedPropertyName = "IsServicesChoosed";
        private bool _isServicesChoosed;

        public bool IsServicesChoosed
        {
            get { return _isServicesChoosed; }
            set
            {
                if (_isServicesChoosed == value)
                {
                    return;
                }

                _isServicesChoosed = value;
                OnPropertyChanged(IsServicesChoosedPropertyName);
            }
        }

        // 第三方服务全选复选项
        public const string IsNonWinServicesChoosedPropertyName = "IsNonWinServicesChoosed";
        private bool _isNonWinServicesChoosed;

        public bool IsNonWinServicesChoosed
        {
            get { return _isNonWinServicesChoosed; }
            set
            {
                if (_isNonWinServicesChoosed == value)
                {
                    return;
                }

                _isNonWinServicesChoosed = value;
                OnPropertyChanged(IsNonWinServicesChoosedPropertyName);
            }
        }

        // 其他全选复选项
        public const string IsOthersChoosedPropertyName = "IsOthersChoosed";
        private bool _isOthersChoosed;

        public bool IsOthersChoosed
        {
            get { return _isOthersChoosed; }
            set
            {
                if (_isOthersChoosed == value)
                {
                    return;
                }

                _isOthersChoosed = value;
                OnPropertyChanged(IsOthersChoosedPropertyName);
            }
        }

       


////////////////////////底部数量信息//////////////////////////////////////

        public const string ProcessesCountPropertyName = "ProcessesCount";
        private int _processesCount;

        /// <summary>
        /// Each list refresh overwrites the total and selected counts with values counted from the
        /// service's list. Between refreshes, the toggle commands step the selected counts by one
        /// per matched item.
        /// </summary>
        public int ProcessesCount
        {
            get { return _processesCount; }
            set
            {
                if (_processesCount == value)
                {
                    return;
                }

                _processesCount = value;
                OnPropertyChanged(ProcessesCountPropertyName);
            }
        }

        public const string ServicesCountPropertyName = "ServicesCount";
        private int _servicesCount;

        public int ServicesCount
        {
            get { return _servicesCount; }
            set
            {
                if (_servicesCount == value)
                {
                    return;
                }

                _servicesCount = value;
                OnPropertyChanged(ServicesCountPropertyName);
            }
        }

        public const string NonWinServicesCountPropertyName = "NonWinServicesCount";
        private int _nonWinServiceCount;

        public int NonWinServicesCount
        {
            get { return _nonWinServiceCount; }
            set
            {
                if (_nonWinServiceCount == value)
                {
                    return;
                }

                _nonWinServiceCount = value;
                OnPropertyChanged(NonWinServicesCountPropertyName);
            }
        }

        public const string OthersCountPropertyName = "OthersCount";
        private int _othersCount;

        public int OthersCount
        {
            get { return _othersCount; }
            set
            {
                if (_othersCount == value)
                {
                    return;
                }

                _othersCount = value;
                OnPropertyChanged(OthersCountPropertyName);
            }
        }

        public const string ServicesSelectedCountPropertyName = "ServicesSelectedCount";
        private int _servicesSelectedCount;

        /// <summary>
        /// Example: a refresh that returns 10 services, 3 of them with NeedBoost set, makes
        /// ServicesCount 10 and ServicesSelectedCount 3.
        /// </summary>
        public int ServicesSelectedCount
        {
            get { return _servicesSelectedCount; }
            set
            {
                if (_servicesSelectedCount == value)
                {
                    return;
                }

                _servicesSelectedCount = value;
                OnPropertyChanged(ServicesSelectedCountPropertyName);
            }
        }

        public const string NonWinServicesSelectedCountPropertyName = "NonWinServicesSelectedCount";
        private int _nonWinServicesSelectedCount;

        public int NonWinServicesSelectedCount
        {
            get { return _nonWinServicesSelectedCount; }
            set
            {
                if (_nonWinServicesSelectedCount == value)
                {
                    return;
                }

                _nonWinServicesSelectedCount = value;
                OnPropertyChanged(NonWinServicesSelectedCountPropertyName);
            }
        }
        public const string ProcessesSelectedCountPropertyName = "ProcessesSelectedCount";
        private int _processesSelectedCount;

        public int ProcessesSelectedCount
        {
            get { return _processesSelectedCount; }
            set
            {
                if (_processesSelectedCount == value)
                {
                    return;
                }

                _processesSelectedCount = value;
                OnPropertyChanged(ProcessesSelectedCountPropertyName);
            }
        }

        public const string OthersSelectedCountPropertyName = "OthersSelectedCount";
        private int _othersSelectedCount;

        public int OthersSelectedCount
        {
            get { return _othersSelectedCount; }
            set
            {
                if (_othersSelectedCount == value)
                {
                    return;
                }

                _othersSelectedCount = value;
                OnPropertyChanged(OthersSelectedCountPropertyName);
            }
        }

        public const string IsBusyPropertyName = "IsBusy";
        private bool _isBusy;

        /// <summary>
        /// RefreshBoostItems sets this around its four list loads. RefreshBoostItems itself and the
        /// toggle paths that run after recommended mode is switched off poll it every 300 ms and
        /// stay waiting for as long as it is true.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                OnPropertyChanged(IsBusyPropertyName);
            }
        }
        /// <summary>
        /// Lock shared by FillBoostitems and the toggle commands. The toggles take it while they
        /// build their name or ID query over a collection.
        /// </summary>
        private object SyncRefreshList = new object();

        public const string IsDuringSwitchServiceSelectedPropertyName = "IsDuringSwitchServiceSelected";
        private bool _isDuringSwitchServiceSelected;

        /// <summary>
        /// Read-only for bindings. It changes only through SetIsDuringSwitchServiceSelected, which
        /// also refreshes the command's CanExecute.
        /// </summary>
        public bool IsDuringSwitchServiceSelected
        {
            get { return _isDuringSwitchServiceSelected; }
        }

        private DelegateCommand<BoostObject> _switchServiceSelectedCommand;

        /// <summary>
        /// The command is created on the first read. RaiseSwitchServiceSelectedCanExecuteChanged
        /// therefore checks for null in case no view has read this property yet.
        /// </summary>
        public ICommand SwitchServiceSelectedCommand
        {
            get
            {
                if (_switchServiceSelectedCommand == null)
                {
                    _switchServiceSelectedCommand = new DelegateCommand<BoostObject>(SwitchServiceSelected, CanSwitchServiceSelected);
                }

                return _switchServiceSelectedCommand;
            }
        }

        /// <summary>
        /// Flips the boost state of every service whose name equals the clicked item's name. While
        /// it runs, CanExecute is false, so further clicks are refused until the finally clears the
        /// flag. The new state is the inverse of the clicked item's NeedBoost, computed once, so
        /// all same-name entries end up equal. Example: with ServicesSelectedCount at 3 and two
        /// matching entries being turned on, the count becomes 5. Turning two entries off from 1
        /// gives 0, because the count is never taken below zero.
        /// </summary>
        private async void SwitchServiceSelected(BoostObject e)
        {

            try
            {
                SetIsDuringSwitchServiceSelected(true);
                // 推荐加速模式不支持此操作
                if (IsRecommended)
                {
                    // In recommended mode the toggle is not applied here. It is packed into the
                    // callback passed with SetRecommendedBoostEnable(false, ...), and this method
                    // returns once that call completes. When the callback runs is decided by the
                    // service.
                    await boostService.SetRecommendedBoostEnable(false, async () =>
                    {
                        try
                        {
                            IEnumerable<BoostObject> boostList = null;
                            // Waits for any running RefreshBoostItems to clear IsBusy, checking
                            // every 300 ms, before querying the list. If IsBusy is already false,
                            // the query runs at once.
                            while (IsBusy)
                            {
                                await Task.Delay(300);
                            }
                            lock (SyncRefreshList)
                            {
                                boostList = Services.Where(i => i.Name.Equals(e.Name));
                            }

                            if (boostList != null && boostList.Count() > 0)
                            {
                                var needboost = !e.NeedBoost;
                                foreach (var item in boostList)
                                {
                                    // Each entry is sent to the service before its NeedBoost flag
                                    // and the count change. An exception from the service
                                    // therefore leaves that entry and the rest unchanged in the
                                    // view.
                                    await boostService.SetServiceBoostState(item, needboost);
                                    item.NeedBoost = needboost;
                                    if (needboost)
                                    {
                                        ServicesSelectedCount++;
                                    }
                                    else
                                    {
                                        if (ServicesSelectedCount > 0)
                                        {
                                            ServicesSelectedCount--;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Inside the callback an exception is only logged. On the direct path
                            // the outer catch also reloads the list.
                            LogService.Error(string.Format("SetRecommendedBoostEnable failed.\r\n{0}", ex));
                        }
                    });

                    return;
                }

                IEnumerable<BoostObject> list = null;
                lock (SyncRefreshList)
                {
                    list = Services.Where(i => i.Name.Equals(e.Name));
                }
                

                // An empty match, for example when a refresh has removed the item in the meantime,
                // changes nothing.
                if (list != null && list.Count() > 0)
                {
                    var needboost = !e.NeedBoost;
                    foreach (var item in list)
                    {
                        await boostService.SetServiceBoostState(item, needboost);
                        item.NeedBoost = needboost;
                        if (needboost)
                        {
                            ServicesSelectedCount++;
                        }
                        else
                        {
                            if (ServicesSelectedCount > 0)
                            {
                                ServicesSelectedCount--;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {

                LogService.Error("SwitchServiceSelected failed:" + ex.Message + ex.StackTrace);

                // Reloads from the service without clearing the collection. This resets
                // ServicesCount and ServicesSelectedCount to the service's figures, while entries
                // already shown keep their existing objects.
                await RefreshServicesList(false);

            }
            finally
            {
                // Runs on every exit, including the early return in recommended mode, and
                // re-enables the command.
                SetIsDuringSwitchServiceSelected(false);
            }

        }

        /// <summary>
        /// The argument is ignored; only the in-progress flag decides.
        /// </summary>
        private bool CanSwitchServiceSelected(BoostObject e)
        {
            return !_isDuringSwitchServiceSelected;
        }

        /// <summary>
        /// Raises both notices: CanExecuteChanged makes the command re-query
        /// CanSwitchServiceSelected, and the property change updates bindings to
        /// IsDuringSwitchServiceSelected.
        /// </summary>
        private void SetIsDuringSwitchServiceSelected(bool isDuring)
        {
            _isDuringSwitchServiceSelected = isDuring;
            RaiseSwitchServiceSelectedCanExecuteChanged();
            OnPropertyChanged(IsDuringSwitchServiceSelectedPropertyName);
        }

        private void RaiseSwitchServiceSelectedCanExecuteChanged()
        {
            if (_switchServiceSelectedCommand != null)
            {
                _switchServiceSelectedCommand.RaiseCanExecuteChanged();
            }
        }

        public const string IsDuringSwitchNonwinServiceSelectedPropertyName = "IsDuringSwitchNonwinServiceSelected";
        private bool _isDuringSwitchNonwinServiceSelected;

        public bool IsDuringSwitchNonwinServiceSelected
        {
            get { return _isDuringSwitchNonwinServiceSelected; }
        }

        private DelegateCommand<BoostObject> _switchNonwinServiceSelectedCommand;

        public ICommand SwitchNonwinServiceSelectedCommand
        {
            get
            {
                if (_switchNonwinServiceSelectedCommand == null)
                {
                    _switchNonwinServiceSelectedCommand = new DelegateCommand<BoostObject>(SwitchNonwinServiceSelected, CanSwitchNonwinServiceSelected);
                }

                return _switchNonwinServiceSelectedCommand;
            }
        }


        /// <summary>
        /// Same flow as SwitchServiceSelected, applied to NonWindowsServices. It matches entries by
        /// name, calls SetNonWindowsServiceBoostState, steps NonWinServicesSelectedCount without
        /// going below zero, and reloads that list on failure.
        /// </summary>
        private async void SwitchNonwinServiceSelected(BoostObject e)
        {

            try
            {
                SetIsDuringSwitchNonwinServiceSelected(true);
                // 推荐加速模式不支持此操作
                if (IsRecommended)
                {
                    // In recommended mode the toggle runs in the callback handed to the service,
                    // after IsBusy clears, and this method returns once the awaited call
                    // completes.
                    await boostService.SetRecommendedBoostEnable(false, async () =>
                    {
                        try
                        {
                            IEnumerable<BoostObject> boostList = null;
                            while (IsBusy)
                            {
                                await Task.Delay(300);
                            }
                            lock (SyncRefreshList)
                            {
                                boostList = NonWindowsServices.Where(i => i.Name.Equals(e.Name));
                            }

                            if (boostList != null && boostList.Count() > 0)
                            {
                                var needboost = !e.NeedBoost;
                                foreach (var item in boostList)
                                {
                                    await boostService.SetNonWindowsServiceBoostState(item, needboost);
                                    item.NeedBoost = needboost;
                                    if (needboost)
                                    {
                                        NonWinServicesSelectedCount++;
                                    }
                                    else
                                    {
                                        if (NonWinServicesSelectedCount > 0)
                                        {
                                            NonWinServicesSelectedCount--;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogService.Error(string.Format("SetRecommendedBoostEnable failed.\r\n{0}", ex));
                        }
                    });

                    return;
                }
                IEnumerable<BoostObject> list = null;
                lock (SyncRefreshList)
                {
                    list = NonWindowsServices.Where(i => i.Name.Equals(e.Name));
                }
                

                if (list != null && list.Count() > 0)
                {
                    var needboost = !e.NeedBoost;
                    foreach (var item in list)
                    {
                        await boostService.SetNonWindowsServiceBoostState(item, needboost);
                        item.NeedBoost = needboost;
                        if (needboost)
                        {
                            NonWinServicesSelectedCount++;
                        }
                        else
                        {
                            if (NonWinServicesSelectedCount > 0)
                            {
                                NonWinServicesSelectedCount--;
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                LogService.Error("SwitchNonwinServiceSelected failed:" + ex.Message + ex.StackTrace);
                // The reload also resets NonWinServicesCount and NonWinServicesSelectedCount from
                // the service's list.
                await RefreshNonWinServicesList(false);
            }
            finally
            {
                SetIsDuringSwitchNonwinServiceSelected(false);
            }
        }

        private bool CanSwitchNonwinServiceSelected(BoostObject e)
        {
            return !_isDuringSwitchNonwinServiceSelected;
        }

        private void SetIsDuringSwitchNonwinServiceSelected(bool isDuring)
        {
            _isDuringSwitchNonwinServiceSelected = isDuring;
            RaiseSwitchNonwinServiceSelectedCanExecuteChanged();
            OnPropertyChanged(IsDuringSwitchNonwinServiceSelectedPropertyName);
        }

        private void RaiseSwitchNonwinServiceSelectedCanExecuteChanged()
        {
            if (_switchNonwinServiceSelectedCommand != null)
            {
                _switchNonwinServiceSelectedCommand.RaiseCanExecuteChanged();
            }
        }




        public const string IsDuringSwitchProcessSelectedPropertyName = "IsDuringSwitchProcessSelected";
        private bool _isDuringSwitchProcessSelected;

        public bool IsDuringSwitchProcessSelected
        {
            get { return _isDuringSwitchProcessSelected; }
        }

        private DelegateCommand<BoostProcess> _switchProcessSelectedCommand;

        public ICommand SwitchProcessSelectedCommand
        {
            get
            {
                if (_switchProcessSelectedCommand == null)
                {
                    _switchProcessSelectedCommand = new DelegateCommand<BoostProcess>(SwitchProcessSelected, CanSwitchProcessSelected);
                }

                return _switchProcessSelectedCommand;
            }
        }


        /// <summary>
        /// Same flow as SwitchServiceSelected, applied to Processes. It matches entries by name,
        /// calls SetProcessBoostState and adjusts ProcessesSelectedCount.
        /// </summary>
        private async void SwitchProcessSelected(BoostProcess e)
        {

            try
            {
                SetIsDuringSwitchProcessSelected(true);
                // 推荐加速模式不支持此操作
                if (IsRecommended)
                {
                    await boostService.SetRecommendedBoostEnable(false, async () =>
                    {
                        try
                        {
                            IEnumerable<BoostProcess> boostList = null;
                            while (IsBusy)
                            {
                                await Task.Delay(300);
                            }
                            lock (SyncRefreshList)
                            {
                                boostList = Processes.Where(i => i.Name.Equals(e.Name));
                            }

                            if (boostList != null && boostList.Count() > 0)
                            {
                                var needboost = !e.NeedBoost;
                                foreach (var item in boostList)
                                {
                                    await boostService.SetProcessBoostState(item, needboost);
                                    item.NeedBoost = needboost;
                                    if (needboost)
                                    {
                                        ProcessesSelectedCount++;
                                    }
                                    else
                                    {
                                        if (ProcessesSelectedCount > 0)
                                        {
                                            ProcessesSelectedCount--;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogService.Error(string.Format("SetRecommendedBoostEnable failed.\r\n{0}", ex));
                        }
                    });

                    return;
                }
                IEnumerable<BoostProcess> list = null;
                lock (SyncRefreshList)
                {
                    list = Processes.Where(i => i.Name.Equals(e.Name));
                }
                

                if (list != null && list.Count() > 0)
                {
                    var needboost = !e.NeedBoost;
                    foreach (var item in list)
                    {
                        await boostService.SetProcessBoostState(item, needboost);
                        item.NeedBoost = needboost;
                        if (needboost)
                        {
                            ProcessesSelectedCount++;
                        }
                        else
                        {
                            if (ProcessesSelectedCount > 0)
                            {
                                ProcessesSelectedCount--;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogService.Error("SwitchProcessSelected failed:" + ex.Message + ex.StackTrace);
                // RefresProcessesList also resets ProcessesCount and ProcessesSelectedCount from
                // the service's figures.
                await RefresProcessesList(false);
            }
            finally
            {
                SetIsDuringSwitchProcessSelected(false);
            }

        }

        private bool CanSwitchProcessSelected(BoostProcess e)
        {
            return !_isDuringSwitchProcessSelected;
        }

        private void SetIsDuringSwitchProcessSelected(bool isDuring)
        {
            _isDuringSwitchProcessSelected = isDuring;
            RaiseSwitchProcessSelectedCanExecuteChanged();
            OnPropertyChanged(IsDuringSwitchProcessSelectedPropertyName);
        }

        private void RaiseSwitchProcessSelectedCanExecuteChanged()
        {
            if (_switchProcessSelectedCommand != null)
            {
                _switchProcessSelectedCommand.RaiseCanExecuteChanged();
            }
        }



        public const string IsDuringSwitchOtherSelectedPropertyName = "IsDuringSwitchOtherSelected";
        private bool _isDuringSwitchOtherSelected;

        public bool IsDuringSwitchOtherSelected
        {
            get { return _isDuringSwitchOtherSelected; }
        }

        private DelegateCommand<BoostOther> _switchOtherSelectedCommand;

        public ICommand SwitchOtherSelectedCommand
        {
            get
            {
                if (_switchOtherSelectedCommand == null)
                {
                    _switchOtherSelectedCommand = new DelegateCommand<BoostOther>(SwitchOtherSelected, CanSwitchOtherSelected);
                }

                return _switchOtherSelectedCommand;
            }
        }

        /// <summary>
        /// Matches entries by ID rather than by name. Items with ID 1 or 5 that are not yet boosted
        /// need a confirmation first, and then the toggle happens only in the dialog's result
        /// callback after the user confirms. Every other case, including turning ID 1 or 5 off,
        /// follows the same recommended-or-direct flow as the other toggles.
        /// </summary>
        private async void SwitchOtherSelected(BoostOther e)
        {

            try
            {
                SetIsDuringSwitchOtherSelected(true);

                if (e.ID == 1 || e.ID == 5)
                {
                    if (!e.NeedBoost)
                    {
                        // ID 1 selects the first text key and ID 5 the second. The key is captured
                        // here for the dialog content.
                        var key = e.ID == 1 ? "Booster_Boost_LaunchOnGameDesktopWarning" : "Booster_Boost_CloseExplorerWarning";
                        // The dialog is shown through the application dispatcher. Awaiting the
                        // BeginInvoke operation waits only for the dispatched delegate. The toggle
                        // itself sits in the result callback, which clears the in-progress flag in
                        // its own finally.
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MelraZoMessageBox.Show(new Confirmation
                            {
                                Title = LanguageService.GetText("Information", TextCases.Upper),
                                Content = LanguageService.GetText(key)
                            }, async c =>
                            {
                                try
                                {
                                    if (c.Confirmed)
                                    {
                                        // 推荐加速模式不支持此操作
                                        if (IsRecommended)
                                        {

                                            // On this confirmed path in recommended mode,
                                            // recommended mode is switched off first; the toggle
                                            // below then waits for the forced refresh to finish.
                                            await boostService.SetRecommendedBoostEnable(false, null);
                                        }
                                        IEnumerable<BoostOther> list = null;
                                        // Unlike the while loops elsewhere, this do-while always
                                        // waits at least 300 ms before it first checks IsBusy.
                                        do
                                        {
                                            await Task.Delay(300);
                                        } while (IsBusy);
                                        lock (SyncRefreshList)
                                        {
                                            list = Others.Where(i => i.ID.Equals(e.ID));
                                        }
                                        

                                        if (list != null && list.Count() > 0)
                                        {
                                            // The new state is the inverse of the clicked item's
                                            // flag as read when the callback runs. When confirmed
                                            // from the not-boosted state, it turns the matched
                                            // items on.
                                            var needboost = !e.NeedBoost;
                                            foreach (var item in list)
                                            {
                                                await boostService.SetOtherItemBoostState(item, needboost);
                                                item.NeedBoost = needboost;
                                                if (needboost)
                                                {
                                                    OthersSelectedCount++;
                                                }
                                                else
                                                {
                                                    if (OthersSelectedCount > 0)
                                                    {
                                                        OthersSelectedCount--;
                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure in the callback is logged and the others list is
                                    // reloaded, the same as on the direct path.
                                    LogService.Error("SwitchOtherSelected failed:" + ex.Message + ex.StackTrace);
                                    await RefresOthersList(false);
                                }
                                finally
                                {
                                    SetIsDuringSwitchOtherSelected(false);
                                }
                            });
                        }));
                        // Returning here still runs the outer finally, which clears the
                        // in-progress flag once the dispatched delegate has finished. The
                        // callback's finally clears it again when it runs.
                        return;
                    }
                }

                // 推荐加速模式不支持此操作
                if (IsRecommended)
                {

                    // Same pattern as the other toggles: the ID-matched toggle runs inside the
                    // callback handed to the service, after IsBusy clears.
                    await boostService.SetRecommendedBoostEnable(false, async () =>
                    {
                        try
                        {
                            IEnumerable<BoostOther> boostList = null;
                            while (IsBusy)
                            {
                                await Task.Delay(300);
                            }
                            lock (SyncRefreshList)
                            {
                                boostList = Others.Where(i => i.ID.Equals(e.ID));
                            }

                            if (boostList != null && boostList.Count() > 0)
                            {
                                var needboost = !e.NeedBoost;
                                foreach (var item in boostList)
                                {
                                    await boostService.SetOtherItemBoostState(item, needboost);
                                    item.NeedBoost = needboost;
                                    if (needboost)
                                    {
                                        OthersSelectedCount++;
                                    }
                                    else
                                    {
                                        if (OthersSelectedCount > 0)
                                        {
                                            OthersSelectedCount--;
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogService.Error(string.Format("SetRecommendedBoostEnable failed.\r\n{0}", ex));
                        }
                    });
                    return;
                }
                // Direct path, used when recommended mode is off. Entries are matched by ID, and
                // each is set through SetOtherItemBoostState before its flag and
                // OthersSelectedCount change.
                IEnumerable<BoostOther> templist = null;
                lock (SyncRefreshList)
                {
                    templist = Others.Where(i => i.ID.Equals(e.ID));
                }
                

                if (templist != null && templist.Count() > 0)
                {
                    var needboost = !e.NeedBoost;
                    foreach (var item in templist)
                    {
                        await boostService.SetOtherItemBoostState(item, needboost);
                        item.NeedBoost = needboost;
                        if (needboost)
                        {
                            OthersSelectedCount++;
                        }
                        else
                        {
                            if (OthersSelectedCount > 0)
                            {
                                OthersSelectedCount--;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LogService.Error("SwitchOtherSelected failed:" + ex.Message + ex.StackTrace);
                await RefresOthersList(false);
            }
            finally
            {
                SetIsDuringSwitchOtherSelected(false);
            }


         
        }

        private bool CanSwitchOtherSelected(BoostOther e)
        {
            return !_isDuringSwitchOtherSelected;
        }

        private void SetIsDuringSwitchOtherSelected(bool isDuring)
        {
            _isDuringSwitchOtherSelected = isDuring;
            RaiseSwitchOtherSelectedCanExecuteChanged();
            OnPropertyChanged(IsDuringSwitchOtherSelectedPropertyName);
        }

        private void RaiseSwitchOtherSelectedCanExecuteChanged()
        {
            if (_switchOtherSelectedCommand != null)
            {
                _switchOtherSelectedCommand.RaiseCanExecuteChanged();
            }
        }


        #region other
        /// <summary>
        /// Releases what the page uses while it is shown. It unlocks hotkeys through the service,
        /// drops both event subscriptions, stops the timer and removes CheckHotkey from the
        /// validation rule. It clears IsInit last, so later IsRecommended writes are ignored. The
        /// timer object is kept for the next navigation.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            SetHotkeyLocked(false);
            UnSubscribeBoostConfigChangedEvent();
            UnSubscribeBoostItemsListChangedEvent();
            if (_realtimerMonitorTimer != null)
            {
                _realtimerMonitorTimer.Stop();
            }
            HotKeyValidationRule.RemoveFunc(CheckHotkey);
            IsInit = false;
        }

        /// <summary>
        /// The order is: CPU sleep flag first, then the config, then a list refresh that is not
        /// awaited, then the two subscriptions, the timer and the hotkey validation hook. IsInit is
        /// set last, so IsRecommended accepts writes only after all of that. Only the CPU sleep
        /// read is guarded, so an exception from GetBoostConfig ends the method before anything is
        /// subscribed.
        /// </summary>
        public override async void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            try
            {
                bool cpusleep = await boostService.GetCpuSleepModeEnable();
                // Assigning through the property, not the field, means a changed value is also
                // passed to SetCpuSleepMode.
                IsCpuSleepModeDisabled = cpusleep;
            }
            catch (Exception ex)
            {
                LogService.Error("GetCpuSleepModeEnable failed" + ex.Message + ex.StackTrace);
            }
            var boostconfig = await boostService.GetBoostConfig();

            // SetBoostConfig fills the backing fields directly, so loading the config does not
            // call any service setter.
            SetBoostConfig(boostconfig);

            // RefreshBoostItems is async void and returns at its first await. The subscriptions
            // and the timer below therefore start before the lists are filled.
            RefreshBoostItems(false);

            SubscribeBoostConfigChangedEvent();
            SubscribeBoostItemsListChangedEvent();


            if (_realtimerMonitorTimer == null)
            {
                // At ApplicationIdle priority the tick runs only when the dispatcher has no
                // higher-priority work queued.
                _realtimerMonitorTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
                _realtimerMonitorTimer.Interval = new TimeSpan(0, 0, TimerExecuteSpanSecond);
                _realtimerMonitorTimer.Tick += _realtimerMonitorTimer_Tick;

            }
            _realtimerMonitorTimer.Start();
            // Registers CheckHotkey with the validation rule. OnNavigatedFrom removes it, so the
            // same method must be passed to both calls.
            HotKeyValidationRule.AddFunc(CheckHotkey);
            IsInit = true;
        }



        /// <summary>
        /// Passes the flag straight to the service. OnNavigatedFrom calls this with false.
        /// </summary>
        public void SetHotkeyLocked(bool isLocked)
        {
            boostService.SetHotkeyLock(isLocked);
        }


        /// <summary>
        /// Validation callback registered with HotKeyValidationRule. It returns (true, null) for an
        /// acceptable key and (false, message) when the key clashes with one of the three
        /// configured hotkeys. A key equal to the one already set for the same tag is accepted, so
        /// re-entering the current value is not reported as a clash.
        /// </summary>
        public Tuple<bool, string> CheckHotkey(object hotkey, string tag)
        {
            string _hotkey = hotkey != null ? hotkey.ToString() : null;
            // A null value, the string "0", or no loaded config all count as acceptable without
            // any comparison.
            if (hotkey == null || _hotkey == "0" || config == null)
            {
                return new Tuple<bool, string>(true, null);
            }

            // A tag outside the three cases skips the self-match check and goes straight to the
            // clash test below.
            switch (tag)
            {
                case "StartBoost":
                    if (!string.IsNullOrEmpty(config.StartBoostHotkey))
                    {
                        if (config.StartBoostHotkey.Equals(_hotkey))
                        {
                            return new Tuple<bool, string>(true, null);
                        }
                    }
                    break;
                case "Restore":
                    if (!string.IsNullOrEmpty(config.StartResoteHotkey))
                    {
                        if (config.StartResoteHotkey.Equals(_hotkey))
                        {
                            return new Tuple<bool, string>(true, null);
                        }
                    }
                    break;
                case "ExitDesktop":
                    if (!string.IsNullOrEmpty(config.ExitVisualDesktopHotkey))
                    {
                        if (config.ExitVisualDesktopHotkey.Equals(_hotkey))
                        {
                            return new Tuple<bool, string>(true, null);
                        }
                    }
                    break;
                default:
                    break;
            }


            // The list can hold nulls for unset hotkeys. The comparison below uses a non-null
            // _hotkey, so those entries never match.
            List<string> hotkeylist = new List<string>();
            hotkeylist.Add(config.StartBoostHotkey);
            hotkeylist.Add(config.StartResoteHotkey);
            hotkeylist.Add(config.ExitVisualDesktopHotkey);


            Tuple<ModifierKeys, Key> tr = HotkeyService.TransferToHotkey(_hotkey);
            string result = null;
            // Builds the modifier prefix from the flags' text. For example, ModifierKeys.Control
            // gives "Control+", and with key S the message argument becomes "Control+S". With no
            // modifiers the prefix is null, which string.Format writes as empty text.
            string HotKeyPrefix = ((tr.Item1 == ModifierKeys.None) ? null : tr.Item1.ToString().Replace(",", "+").Trim() + "+");

            if (tr != null)
            {
                result = string.Format(LanguageService.GetText("Gamecaster_UsedInfo1"), string.Format("{0}{1}", HotKeyPrefix, tr.Item2));
            }

            // Example: with StartBoost "A" and Restore "B" configured, tag "Restore" with "B"
            // returns true in the switch. Tag "Restore" with "A" reaches this check, finds "A" in
            // the list and returns false with the message.
            if (hotkeylist.Where(m => m == _hotkey).Count() > 0)
            {
                return new Tuple<bool, string>(false, result);
            }
            return new Tuple<bool, string>(true, null);
        }

        /// <summary>
        /// Runs list reloads one at a time. It waits at least 300 ms and then until IsBusy is
        /// false, stops the timer and sets IsBusy. It then reloads non-Windows services, services,
        /// others and processes in that order, clears IsBusy and restarts the timer. forceRefresh
        /// is passed on to FillBoostitems: true means clear and rebuild, false means a diff by
        /// name.
        /// </summary>
        private async void RefreshBoostItems(bool forceRefresh = false)
        {

            try
            {
                do
                {
                    await Task.Delay(300);
                } while (IsBusy);

                if (_realtimerMonitorTimer != null)
                {
                    _realtimerMonitorTimer.Stop();
                }

                IsBusy = true;

                // Each list loader catches and logs its own exceptions, so one failing list does
                // not stop the others from loading.
                await RefreshNonWinServicesList(forceRefresh);
                await RefreshServicesList(forceRefresh);
                await RefresOthersList(forceRefresh);
                await RefresProcessesList(forceRefresh);
                IsBusy = false;
                if (_realtimerMonitorTimer != null)
                {
                    _realtimerMonitorTimer.Start();
                }
            }
            catch (Exception ex)
            {
                LogService.Error("RefreshBoostItems" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Copies the config into the backing fields, not through the setters. None of the setters'
        /// service calls run, and the IsInit check on IsRecommended is bypassed; the change notices
        /// are raised by hand afterwards. A null config throws at the first field read. The same
        /// method handles BoostConfigChangedEvent.
        /// </summary>
        private void SetBoostConfig(BoostConfig config)
        {
            this.config = config;
            _isAutoBoostEnabled = config.IsAutoBoost;
            _startBoostHotkey = config.StartBoostHotkey;
            _restoreHotkey = config.StartResoteHotkey;
            _exitVisualDesktopHotkey = config.ExitVisualDesktopHotkey;
            _isRecommended = config.IsRecommended;

            OnPropertyChanged(IsRecommendedPropertyName);
            OnPropertyChanged(IsAutoBoostEnabledPropertyName);
            OnPropertyChanged(StartBoostHotKeyPropertyName);
            OnPropertyChanged(RestoreHotkeyPropertyName);
            OnPropertyChanged(ExitVisualDesktopHotkeyPropertyName);

        }


        /// <summary>
        /// Reloads the services list. A null result from the service leaves the collection and
        /// counts untouched. Otherwise FillBoostitems updates the collection, and its totals
        /// replace ServicesCount and ServicesSelectedCount. Exceptions are logged, not rethrown.
        /// </summary>
        private async Task RefreshServicesList(bool forceRefresh = false)
        {
            try
            {

                int totalCount = 0;
                int selectedCount = 0;
              

                List<BoostObject> boostItems = await boostService.GetServices();
                if (boostItems != null)
                {
                    FillBoostitems(Services, boostItems, out totalCount, out selectedCount, forceRefresh);
                    ServicesSelectedCount = selectedCount;

                    ServicesCount = totalCount;
                }

            }
            catch (Exception ex)
            {
                LogService.Error("RefreshServicesList failed" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same as RefreshServicesList for NonWindowsServices and its two counts.
        /// </summary>
        private async Task RefreshNonWinServicesList(bool forceRefresh = false)
        {
            try
            {

                int totalCount = 0;
                int selectedCount = 0;
                

                List<BoostObject> boostItems = await boostService.GetNonWindowsServices();
                if (boostItems != null)
                {
                    FillBoostitems(NonWindowsServices, boostItems, out totalCount, out selectedCount, forceRefresh);
                    NonWinServicesSelectedCount = selectedCount;
   
                    NonWinServicesCount = totalCount;
                }

            }
            catch (Exception ex)
            {
                LogService.Error("RefreshNonWinServicesList failed" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same as RefreshServicesList for Processes, ProcessesCount and ProcessesSelectedCount.
        /// </summary>
        private async Task RefresProcessesList(bool forceRefresh = false)
        {
            try
            {

                int totalCount = 0;
                int selectedCount = 0;

                List<BoostProcess> boostItems = await boostService.GetProcesses();
                if (boostItems != null)
                {
                    FillBoostitems(Processes, boostItems, out totalCount, out selectedCount, forceRefresh);
                    ProcessesSelectedCount = selectedCount;

                    ProcessesCount = totalCount;
                }

            }
            catch (Exception ex)
            {
                LogService.Error("RefresProcessesList failed" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same as RefreshServicesList for Others and its two counts. The diff here is by name,
        /// even though the toggles match these items by ID.
        /// </summary>
        private async Task RefresOthersList(bool forceRefresh = false)
        {
            try
            {

                int totalCount = 0;
                int selectedCount = 0;

                List<BoostOther> boostItems = await boostService.GetOtherBoostItems();

                if (boostItems != null)
                {
                    FillBoostitems(Others, boostItems, out totalCount, out selectedCount, forceRefresh);

                    OthersSelectedCount = selectedCount;
               
                    OthersCount = totalCount;
                }

            }
            catch (Exception ex)
            {
                LogService.Error("RefresOthersList failed" + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Every item must be a BoostObject: both branches cast with as, and a null cast result
        /// throws on the member access. Counts are taken only from source. Without forceRefresh the
        /// target is diffed by Name, and items present in both keep their existing objects without
        /// any fields being copied from source. With forceRefresh the target is emptied and every
        /// source item is queued for adding.
        /// </summary>
        private void FillBoostitems<T>(ObservableCollection<T> target, List<T> source, out int totalCount, out int selectedCount, bool forceRefresh = false)
        {
            

            lock (SyncRefreshList)
            {
                if (!forceRefresh)
                {
                    totalCount = 0;
                    selectedCount = 0;
                    List<T> added = new List<T>();
                    List<T> removed = new List<T>();
                    foreach (var newItem in source)
                    {
                        totalCount++;
                        // Example: source A (on), B (off), C (on) against target A and D gives
                        // totalCount 3 and selectedCount 2. B and C are queued for adding and D
                        // for removal, and A keeps its existing object.
                        if ((newItem as BoostObject).NeedBoost)
                        {
                            selectedCount++;
                        }

                        if (target.FirstOrDefault(i => (i as BoostObject).Name.Equals((newItem as BoostObject).Name)) == null)
                        {
                            added.Add(newItem);
                        }

                    }

                    foreach (var oldItem in target)
                    {
                        if (source.FirstOrDefault(i => (i as BoostObject).Name.Equals((oldItem as BoostObject).Name)) == null)
                        {
                            removed.Add(oldItem);
                        }

                    }

                    foreach (var item in added)
                    {
                        // BeginInvoke queues the change for the UI thread and returns at once. The
                        // adds and removes therefore land after the lock is released and after the
                        // counts have been returned.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            target.Add(item);

                        }));
                    }

                    foreach (var item in removed)
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            target.Remove(item);

                        }));
                    }
                }
                else
                {

                    // Clear runs immediately on the calling thread while the re-adds are queued,
                    // so the collection is briefly empty.
                    target.Clear();

                    totalCount = 0;
                    selectedCount = 0;
                    foreach (var item in source)
                    {
                        totalCount++;
                        if ((item as BoostObject).NeedBoost)
                        {
                            selectedCount++;
                        }

                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            target.Add(item);

                        }));

                    }
                }
            }
        }
        /// <summary>订阅加速配置更改事件</summary>
        private void SubscribeBoostConfigChangedEvent()
        {
            // Uses Prism's default thread option, so the handler runs on the publisher's thread.
            EventService.GetEvent<BoostConfigChangedEvent>().Subscribe(OnBoostConfigChanged);
        }

        /// <summary>退订加速配置更改事件</summary>
        private void UnSubscribeBoostConfigChangedEvent()
        {
            EventService.GetEvent<BoostConfigChangedEvent>().Unsubscribe(OnBoostConfigChanged);
        }

        /// <summary>加速配置更改事件委派</summary>
        /// <param name="e">新的加速配置</param>
        private void OnBoostConfigChanged(BoostConfig e)
        {
            SetBoostConfig(e);
        }

        // 订阅加速项列表改变通知
        private void SubscribeBoostItemsListChangedEvent()
        {
            // ThreadOption.UIThread delivers this notification on the UI thread.
            EventService.GetEvent<BoostItemsListChangedEvent>().Subscribe(OnBoostItemsListChanged, ThreadOption.UIThread);
        }

        // 退订加速项列表改变通知
        private void UnSubscribeBoostItemsListChangedEvent()
        {
            EventService.GetEvent<BoostItemsListChangedEvent>().Unsubscribe(OnBoostItemsListChanged);
        }

        // 收到加速项列表改变的通知回调函数
        private void OnBoostItemsListChanged(object e)
        {
            // A list-changed notice takes the clear-and-rebuild path.
            RefreshBoostItems(true);
        }

        private void _realtimerMonitorTimer_Tick(object sender, EventArgs e)
        {
            // Timer ticks take the diff path, so unchanged items keep their objects and any bound
            // selection state.
            RefreshBoostItems(false);

        }


        /// <summary>
        /// MEF supplies the service. The four collections are created here, before any refresh,
        /// because FillBoostitems and the toggle queries use them without null checks. The property
        /// setters raise a change notice for each collection.
        /// </summary>
        [ImportingConstructor]
        public BoostViewModel(IBoostService service)
        {
            boostService = service;
            Processes = new ObservableCollection<BoostProcess>();
            Services = new ObservableCollection<BoostObject>();
            NonWindowsServices = new ObservableCollection<BoostObject>();
            Others = new ObservableCollection<BoostOther>();

            IsProcessesChoosed = true;
            IsServicesChoosed = false;
            IsNonWinServicesChoosed = false;
            IsOthersChoosed = false;
        }
        #endregion
    }



}
