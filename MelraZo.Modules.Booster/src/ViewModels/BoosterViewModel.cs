/*
 * Drives a page with three maintenance tasks, boost, tweak and defrag, by turning the states and
 * progress events of three injected services into bindable counts, progress values, states and
 * commands. On navigation to the page it reads each service's current state, recounts the pending
 * items of each task and subscribes to the event aggregator. On navigation away it drops those six
 * subscriptions. Each command runs its service call between a busy flag that is set before the
 * call and cleared in finally, and each can-execute test combines that flag with the pending count
 * and the task state, so handlers that change a state or count re-raise CanExecuteChanged. Freed
 * memory and the boost item count are also written to static fields of BoosterModule.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Booster;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Booster.Model;

namespace MelraZo.Modules.Booster.ViewModels
{
    /// <summary>
    /// Exported to MEF as a non-shared part, so each import builds a new instance with its own
    /// subscriptions, while the defrag lock object and the BoosterModule fields are static and
    /// shared among all instances.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BoosterViewModel : PageBase
    {
        /// <summary>
        /// The three services are injected once through the importing constructor and never
        /// reassigned; every command and recount goes through them.
        /// </summary>
        private readonly IBoostService boostService;

        private readonly IDefragService defragService;

        private readonly ITweakService tweakService;

        /// <summary>
        /// MEF calls this constructor with the three services. The released-memory figure is seeded
        /// from the static value stored by the last boost progress report, so a fresh page shows
        /// the last result before any event arrives.
        /// </summary>
        [ImportingConstructor]
        public BoosterViewModel(IBoostService boostservice, ITweakService tweakservice, IDefragService defragservice)
        {
            boostService = boostservice;
            tweakService = tweakservice;
            defragService = defragservice;
            BoostRealseStorage = BoosterModule.lastReleaseRam;
        }



        #region Big Number

        /// <summary>
        /// The <see cref="BoostItemCount" /> property's name.
        /// </summary>
        public const string BoostItemCountPropertyName = "BoostItemCount";

        /// <summary>
        /// Number of boost items whose NeedBoost flag is set, summed over four lists in
        /// IniBoostFigures; while it is zero BoostCommand stays disabled.
        /// </summary>
        private int _boostItemCount = 0;

        /// <summary>
        /// 需要加速的元素个数Sets and gets the BoostItemCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int BoostItemCount
        {
            get
            {
                return _boostItemCount;
            }

            set
            {
                // Equal values return early, so bindings get no PropertyChanged for a repeated
                // value; every setter in this class uses the same guard.
                if (_boostItemCount == value)
                {
                    return;
                }
                _boostItemCount = value;
                // Each change, including each single increment during a recount, is also copied
                // into the static BoosterModule.lastItemsCount.
                BoosterModule.lastItemsCount = value;
                OnPropertyChanged(BoostItemCountPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="TweakItemCount" /> property's name.
        /// </summary>
        public const string TweakItemCountPropertyName = "TweakItemCount";

        /// <summary>
        /// Tweak items counted by IniTweakFigures; which items count depends on TweakState and the
        /// service's custom flag, and while it is zero TweakCommand stays disabled.
        /// </summary>
        private int _tweakItemCount = 0;

        /// <summary>
        /// 需要优化的元素个数
        /// Sets and gets the TweakItemCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int TweakItemCount
        {
            get
            {
                return _tweakItemCount;
            }

            set
            {
                if (_tweakItemCount == value)
                {
                    return;
                }
                _tweakItemCount = value;
                OnPropertyChanged(TweakItemCountPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="DefragItemCount" /> property's name.
        /// </summary>
        public const string DefragItemCountPropertyName = "DefragItemCount";

        /// <summary>
        /// Supported defrag items whose state is Ready; while it is zero DefragCommand stays
        /// disabled.
        /// </summary>
        private int _defragItemCount = 0;

        /// <summary>
        /// 需要整理的元素个数
        /// Sets and gets the DefragItemCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int DefragItemCount
        {
            get
            {
                return _defragItemCount;
            }

            set
            {
                if (_defragItemCount == value)
                {
                    return;
                }
                _defragItemCount = value;
                OnPropertyChanged(DefragItemCountPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="BoostedItemCount" /> property's name.
        /// </summary>
        public const string BoostedItemCountPropertyName = "BoostedItemCount";

        /// <summary>
        /// Boosted count shown on the page: scaled from BoostItemCount by boost progress, set to
        /// the full count when a restore starts and reset to zero when boosting starts.
        /// </summary>
        private int _boostedItemCount = 0;

        /// <summary>
        /// 已经加速的元素个数
        /// Sets and gets the BoostedItemCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int BoostedItemCount
        {
            get
            {
                return _boostedItemCount;
            }

            set
            {
                if (_boostedItemCount == value)
                {
                    return;
                }
                _boostedItemCount = value;
                OnPropertyChanged(BoostedItemCountPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="BoostRealseStorage" /> property's name.
        /// </summary>
        public const string BoostRealseStoragePropertyName = "BoostRealseStorage";

        /// <summary>
        /// Memory freed by the current boost, taken from BoostProcessData.FreedRAM in the units the
        /// service reports.
        /// </summary>
        private int _boostRealseStorage = 0;

        /// <summary>
        /// 释放的内存
        /// Sets and gets the BoostRealseStorage property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int BoostRealseStorage
        {
            get
            {
                return _boostRealseStorage;
            }

            set
            {
                if (_boostRealseStorage == value)
                {
                    return;
                }
                _boostRealseStorage = value;
                OnPropertyChanged(BoostRealseStoragePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="DefragedItem" /> property's name.
        /// </summary>
        public const string DefragedItemPropertyName = "DefragedItem";

        /// <summary>
        /// Supported defrag items whose state is Completed; it is the numerator of both defrag
        /// progress calculations.
        /// </summary>
        private int _defragedItem = 0;

        /// <summary>
        /// 已整理的元素个数
        /// Sets and gets the DefragedItem property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int DefragedItem
        {
            get
            {
                return _defragedItem;
            }

            set
            {
                if (_defragedItem == value)
                {
                    return;
                }
                _defragedItem = value;
                OnPropertyChanged(DefragedItemPropertyName);
            }
        }

        #endregion

        #region service state

        /// <summary>
        /// The <see cref="BoostState" /> property's name.
        /// </summary>
        public const string BoostStatePropertyName = "BoostState";

        /// <summary>
        /// Last boost task state read from the service or received by event; CanBoost and
        /// CanBoostRestore test it, and OnBoostProcessChanged uses it to decide how to read
        /// progress reports.
        /// </summary>
        private TaskStates _boostState;

        /// <summary>
        /// Sets and gets the BoostState property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public TaskStates BoostState
        {
            get
            {
                return _boostState;
            }

            set
            {
                if (_boostState == value)
                {
                    return;
                }
                _boostState = value;
                OnPropertyChanged(BoostStatePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="TweakState" /> property's name.
        /// </summary>
        public const string TweakStatePropertyName = "TweakState";

        /// <summary>
        /// Tweak task state; IniTweakFigures reads it to choose which items to count, so it is
        /// stored before each recount.
        /// </summary>
        private TaskStates _tweakState;

        /// <summary>
        /// Sets and gets the TweakState property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public TaskStates TweakState
        {
            get
            {
                return _tweakState;
            }

            set
            {
                if (_tweakState == value)
                {
                    return;
                }
                _tweakState = value;
                OnPropertyChanged(TweakStatePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="DefragState" /> property's name.
        /// </summary>
        public const string DefragStatePropertyName = "DefragState";

        /// <summary>
        /// Defrag task state; while it is Processing the recounts also compute DefragProcess and
        /// StopDefragCommand becomes available.
        /// </summary>
        private TaskStates _defragState;

        /// <summary>
        /// Sets and gets the DefragState property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public TaskStates DefragState
        {
            get
            {
                return _defragState;
            }

            set
            {
                if (_defragState == value)
                {
                    return;
                }
                _defragState = value;
                OnPropertyChanged(DefragStatePropertyName);
            }
        }

        #endregion

        #region progress bar

        /// <summary>
        /// The <see cref="BoostProcess" /> property's name.
        /// </summary>
        public const string BoostProcessPropertyName = "BoostProcess";

        /// <summary>
        /// Boost progress bar value from 0 to 100; it counts up while boosting and down while
        /// restoring.
        /// </summary>
        private int _boostProcess = 0;

        /// <summary>
        /// Sets and gets the BoostProcess property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int BoostProcess
        {
            get
            {
                return _boostProcess;
            }

            set
            {
                if (_boostProcess == value)
                {
                    return;
                }
                _boostProcess = value;
                OnPropertyChanged(BoostProcessPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="DefragProcess" /> property's name.
        /// </summary>
        public const string DefragProcessPropertyName = "DefragProcess";

        /// <summary>
        /// Defrag progress in percent, computed from completed items and, during item reports, the
        /// current item's own progress.
        /// </summary>
        private int _defragProcess = 0;

        /// <summary>
        /// Sets and gets the DefragProcess property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int DefragProcess
        {
            get
            {
                return _defragProcess;
            }

            set
            {
                if (_defragProcess == value)
                {
                    return;
                }
                _defragProcess = value;
                OnPropertyChanged(DefragProcessPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="TweakProcess" /> property's name.
        /// </summary>
        public const string TweakProcessPropertyName = "TweakProcess";

        /// <summary>
        /// Tweak progress bar value, animated by background loops in OnTweakTaskStateChanged rather
        /// than taken from a service report.
        /// </summary>
        private int _tweakProcess = 0;

        /// <summary>
        /// Sets and gets the TweakProcess property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int TweakProcess
        {
            get
            {
                return _tweakProcess;
            }

            set
            {
                if (_tweakProcess == value)
                {
                    return;
                }
                _tweakProcess = value;
                OnPropertyChanged(TweakProcessPropertyName);
            }
        }
        #endregion

        #region control property defragenable

        /// <summary>
        /// The <see cref="DefragEnable" /> property's name.
        /// </summary>
        public const string DefragEnablePropertyName = "DefragEnable";

        /// <summary>
        /// Cleared when DefragIsAllSSDItemEvent reports true and set when it reports false; nothing
        /// else here writes it.
        /// </summary>
        private bool _defragEnable;

        /// <summary>
        /// Sets and gets the DefragEnable property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool DefragEnable
        {
            get
            {
                return _defragEnable;
            }

            set
            {
                if (_defragEnable == value)
                {
                    return;
                }
                _defragEnable = value;
                OnPropertyChanged(DefragEnablePropertyName);
            }
        }
        #endregion

        #region command tweak

        /// <summary>
        /// The <see cref="IsDuringTweak" /> property's name.
        /// </summary>
        public const string IsDuringTweakPropertyName = "IsDuringTweak";

        /// <summary>
        /// Busy flag for the tweak command; only SetIsDuringTweak changes it, which also refreshes
        /// the command and notifies bindings.
        /// </summary>
        private bool _isDuringTweak;

        /// <summary>
        /// Sets and gets the IsDuringTweak property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsDuringTweak
        {
            get
            {
                return _isDuringTweak;
            }
        }
        #endregion

        #region tweakrestoreCommand

        /// <summary>
        /// The <see cref="IsDuringTweakRestore" /> property's name.
        /// </summary>
        public const string IsDuringTweakRestorePropertyName = "IsDuringTweakRestore";

        /// <summary>
        /// Busy flag for the tweak restore, changed only through SetIsDuringTweakRestore.
        /// </summary>
        private bool _isDuringTweakRestore;

        /// <summary>
        /// Created lazily by the TweakRestoreCommand getter and null until then, which is why its
        /// raise helper checks for null.
        /// </summary>
        private DelegateCommand _tweakRestoreCommand;

        /// <summary>
        /// Sets and gets the IsDuringTweakRestore property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsDuringTweakRestore
        {
            get
            {
                return _isDuringTweakRestore;
            }
        }
        #endregion

        #region defrag command

        /// <summary>
        /// The <see cref="IsDuringDefrag" /> property's name.
        /// </summary>
        public const string IsDuringDefragPropertyName = "IsDuringDefrag";

        /// <summary>
        /// Busy flag for the defrag command, changed only through SetIsDuringDefrag.
        /// </summary>
        private bool _isDuringDefrag;

        /// <summary>
        /// Null until DefragCommand is first read.
        /// </summary>
        private DelegateCommand _defragCommand;

        /// <summary>
        /// Sets and gets the IsDuringDefrag property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsDuringDefrag
        {
            get
            {
                return _isDuringDefrag;
            }
        }
        #endregion

        #region stopDefragCommand

        /// <summary>
        /// The <see cref="IsDuringStopDefrag" /> property's name.
        /// </summary>
        public const string IsDuringStopDefragPropertyName = "IsDuringStopDefrag";

        /// <summary>
        /// Busy flag for the stop request, changed only through SetIsDuringStopDefrag.
        /// </summary>
        private bool _isDuringStopDefrag;

        /// <summary>
        /// Null until StopDefragCommand is first read.
        /// </summary>
        private DelegateCommand _stopDefragCommand;

        /// <summary>
        /// Sets and gets the IsDuringStopDefrag property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsDuringStopDefrag
        {
            get
            {
                return _isDuringStopDefrag;
            }
        }
        #endregion

        #region boostCommand

        /// <summary>
        /// The <see cref="IsDuringBoost" /> property's name.
        /// </summary>
        public const string IsDuringBoostPropertyName = "IsDuringBoost";

        /// <summary>
        /// Busy flag for the boost command, changed only through SetIsDuringBoost.
        /// </summary>
        private bool _isDuringBoost;

        /// <summary>
        /// Null until BoostCommand is first read.
        /// </summary>
        private DelegateCommand _boostCommand;

        /// <summary>
        /// Sets and gets the IsDuringBoost property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsDuringBoost
        {
            get
            {
                return _isDuringBoost;
            }
        }
        #endregion

        #region boostrestoreCommand

        /// <summary>
        /// The <see cref="IsDuringBoostRestore" /> property's name.
        /// </summary>
        public const string IsDuringBoostRestorePropertyName = "IsDuringBoostRestore";

        /// <summary>
        /// Busy flag for the boost restore, changed only through SetIsDuringBoostRestore.
        /// </summary>
        private bool _isDuringBoostRestore;

        /// <summary>
        /// Null until BoostRestoreCommand is first read.
        /// </summary>
        private DelegateCommand _boostRestoreCommand;

        /// <summary>
        /// Sets and gets the IsDuringBoostRestore property.
        /// Changes to that property's value raise the PropertyChanged event.
        /// </summary>
        public bool IsDuringBoostRestore
        {
            get
            {
                return _isDuringBoostRestore;
            }
        }
        #endregion

        #region oparatecommand

        #region tweakCommand

        /// <summary>
        /// Gets the TweakCommand.
        /// </summary>
        public ICommand TweakCommand
        {
            get
            {
                // The command is built on first read and the same instance is returned afterwards,
                // so CanExecuteChanged raised later reaches the control bound to it.
                if (_tweakCommand == null)
                {
                    _tweakCommand = new DelegateCommand(Tweak, CanTweak);
                }
                return _tweakCommand;
            }
        }

        private DelegateCommand _tweakCommand;

        /// <summary>
        /// Runs the tweak synchronously with the service's current custom flag. The busy flag is
        /// set before the call and cleared in finally, so a throwing service still leaves the
        /// command usable; the exception is logged and not rethrown.
        /// </summary>
        private void Tweak()
        {
            try
            {
                SetIsDuringTweak(true);
                tweakService.StartTweak(tweakService.GetIsCustom());
            }
            catch (Exception ex)
            {
                LogService.Error("Tweak failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringTweak(false);
            }
        }

        private bool CanTweak()
        {
            // All three must hold: no tweak in flight, at least one item counted, and the task
            // Ready. A count of 5 with TweakState Completed, for example, still returns false.
            return !_isDuringTweak && TweakItemCount > 0 && TweakState == TaskStates.Ready;
        }

        private void SetIsDuringTweak(bool isDuring)
        {
            // The flag is stored before CanExecuteChanged is raised, because the command
            // re-queries CanTweak and must see the new value.
            _isDuringTweak = isDuring;

            RaiseTweakCanExecuteChanged();

            OnPropertyChanged(IsDuringTweakPropertyName);
        }

        private void RaiseTweakCanExecuteChanged()
        {
            // Nothing to refresh before the getter has created the command.
            if (_tweakCommand != null)
            {
                _tweakCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region tweakRestoreCommand

        /// <summary>
        /// Gets the TweakRestoreCommand.
        /// </summary>
        public ICommand TweakRestoreCommand
        {
            get
            {
                if (_tweakRestoreCommand == null)
                {
                    _tweakRestoreCommand = new DelegateCommand(TweakRestore, CanTweakRestore);
                }
                return _tweakRestoreCommand;
            }
        }

        /// <summary>
        /// Reverts tweaks through the service's RestoreToWindowsDefault, guarded by the restore
        /// busy flag in the same set, call and finally pattern as Tweak.
        /// </summary>
        private void TweakRestore()
        {
            try
            {
                SetIsDuringTweakRestore(true);
                tweakService.RestoreToWindowsDefault();
            }
            catch (Exception ex)
            {
                LogService.Error("TweakRestore failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringTweakRestore(false);
            }
        }

        private bool CanTweakRestore()
        {
            // Restore is offered only after a completed tweak, whatever TweakItemCount holds.
            return !_isDuringTweakRestore && TweakState == TaskStates.Completed;
        }

        private void SetIsDuringTweakRestore(bool isDuring)
        {
            _isDuringTweakRestore = isDuring;

            RaiseTweakRestoreCanExecuteChanged();

            OnPropertyChanged(IsDuringTweakRestorePropertyName);
        }

        private void RaiseTweakRestoreCanExecuteChanged()
        {
            if (_tweakRestoreCommand != null)
            {
                _tweakRestoreCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region defragCommand

        /// <summary>
        /// Gets the DefragCommand.
        /// </summary>
        public ICommand DefragCommand
        {
            get
            {
                if (_defragCommand == null)
                {
                    _defragCommand = new DelegateCommand(Defrag, CanDefrag);
                }
                return _defragCommand;
            }
        }

        /// <summary>
        /// Starts the defrag through the service, passing null; errors are logged and the busy flag
        /// is cleared in finally.
        /// </summary>
        private void Defrag()
        {
            try
            {
                SetIsDuringDefrag(true);
                defragService.Defrag(null);
            }
            catch (Exception ex)
            {
                LogService.Error("Defrag failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringDefrag(false);
            }
        }

        private bool CanDefrag()
        {
            // Requires no defrag in flight, at least one Ready item and the task Ready;
            // DefragEnable is not part of this test.
            return !_isDuringDefrag && DefragItemCount > 0 && DefragState == TaskStates.Ready;
        }

        private void SetIsDuringDefrag(bool isDuring)
        {
            _isDuringDefrag = isDuring;

            RaiseDefragCanExecuteChanged();

            OnPropertyChanged(IsDuringDefragPropertyName);
        }

        private void RaiseDefragCanExecuteChanged()
        {
            if (_defragCommand != null)
            {
                _defragCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region stopDefragCommand

        /// <summary>
        /// Gets the StopDefragCommand.
        /// </summary>
        public ICommand StopDefragCommand
        {
            get
            {
                if (_stopDefragCommand == null)
                {
                    _stopDefragCommand = new DelegateCommand(StopDefrag, CanStopDefrag);
                }
                return _stopDefragCommand;
            }
        }

        /// <summary>
        /// Asks the service to stop the defrag, passing null, under its own busy flag.
        /// </summary>
        private void StopDefrag()
        {
            try
            {
                SetIsDuringStopDefrag(true);
                defragService.StopDefrag(null);
            }
            catch (Exception ex)
            {
                LogService.Error("StopDefrag failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringStopDefrag(false);
            }
        }

        private bool CanStopDefrag()
        {
            // Stopping is offered only while DefragState is Processing, which
            // OnDefragTaskStateChanged keeps current.
            return !_isDuringStopDefrag && DefragState == TaskStates.Processing;
        }

        private void SetIsDuringStopDefrag(bool isDuring)
        {
            _isDuringStopDefrag = isDuring;

            RaiseStopDefragCanExecuteChanged();

            OnPropertyChanged(IsDuringStopDefragPropertyName);
        }

        private void RaiseStopDefragCanExecuteChanged()
        {
            if (_stopDefragCommand != null)
            {
                _stopDefragCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region boostCommand

        /// <summary>
        /// Gets the BoostCommand.
        /// </summary>
        public ICommand BoostCommand
        {
            get
            {
                if (_boostCommand == null)
                {
                    _boostCommand = new DelegateCommand(Boost, CanBoost);
                }
                return _boostCommand;
            }
        }

        /// <summary>
        /// Publishes the start event with the main page as trigger before calling the service, so
        /// listeners hear of the boost before it begins.
        /// </summary>
        private void Boost()
        {
            try
            {
                SetIsDuringBoost(true);
                // The publish has its own try block, so a failing listener only logs an error and
                // the boost still starts.
                try
                {
                    EventService.GetEvent<BoosterStartBoostEvent>()?.Publish(new BoostStartData() { Trigger = BoostActionTriggerSources.MainUI });
                }
                catch (Exception ex)
                {
                    LogService.Error("record boost Start error:" + ex.Message + ex.StackTrace);
                }
                boostService.StartBoost(false, false);
            }
            catch (Exception ex)
            {
                LogService.Error("Boost failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringBoost(false);
            }
        }

        private bool CanBoost()
        {
            // Requires no boost in flight, a positive BoostItemCount and the task Ready.
            // IniBoostFigures raises CanExecuteChanged after its counts, so the button updates
            // once the lists are read.
            return !_isDuringBoost && BoostItemCount > 0 && BoostState == TaskStates.Ready;
        }

        private void SetIsDuringBoost(bool isDuring)
        {
            _isDuringBoost = isDuring;

            RaiseBoostCanExecuteChanged();

            OnPropertyChanged(IsDuringBoostPropertyName);
        }

        private void RaiseBoostCanExecuteChanged()
        {
            if (_boostCommand != null)
            {
                _boostCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region boostrestoreCommand

        /// <summary>
        /// Gets the BoostRestoreCommand.
        /// </summary>
        public ICommand BoostRestoreCommand
        {
            get
            {
                if (_boostRestoreCommand == null)
                {
                    _boostRestoreCommand = new DelegateCommand(BoostRestore, CanBoostRestore);
                }
                return _boostRestoreCommand;
            }
        }

        /// <summary>
        /// Starts a restore of the last boost, publishing the restore start event from the main
        /// page first; a failing publish is logged without stopping the restore.
        /// </summary>
        private void BoostRestore()
        {
            try
            {
                SetIsDuringBoostRestore(true);
                // The boosted count is set to the full item count before the restore begins, so
                // the display starts full, in step with the bar that the Restoring state sets to
                // 100.
                BoostedItemCount = BoostItemCount;
                try
                {
                    EventService.GetEvent<BoosterStartRestoreEvent>()?.Publish(BoostActionTriggerSources.MainUI);
                }
                catch (Exception ex)
                {
                    LogService.Error("record restore Start error:" + ex.Message + ex.StackTrace);
                }
                boostService.StartRestore();
            }
            catch (Exception ex)
            {
                LogService.Error("BoostRestore failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                SetIsDuringBoostRestore(false);
            }
        }

        private bool CanBoostRestore()
        {
            // Restore is offered only when the boost has completed, independent of the item count.
            return !_isDuringBoostRestore && BoostState == TaskStates.Completed;
        }

        private void SetIsDuringBoostRestore(bool isDuring)
        {
            _isDuringBoostRestore = isDuring;

            RaiseBoostRestoreCanExecuteChanged();

            OnPropertyChanged(IsDuringBoostRestorePropertyName);
        }

        private void RaiseBoostRestoreCanExecuteChanged()
        {
            if (_boostRestoreCommand != null)
            {
                _boostRestoreCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion
        #endregion

        #region override menthod

        /// <summary>
        /// Drops all six subscriptions made in OnNavigatedTo, so an instance navigated away from
        /// receives no further events.
        /// </summary>
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            UnSubscribeBoostProcessChangedEvent();
            UnSubscribeBoostTaskStateChangedEvent();
            UnSubscribeDefragTaskStateChangedEvent();
            UnSubscribeTweakTaskStateChangedEvent();
            UnSubscribeDefragItemSettingChangedEvent();
            UnSubscribeDefragAllSSDItemEventEvent();
        }

        /// <summary>
        /// Order matters: the three states are read before InitServicesFigures because the tweak
        /// recount branches on TweakState and the defrag recount computes progress only when
        /// DefragState is Processing. The SSD subscription comes first and the other five come
        /// after the recounts are started.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            SubscribeDefragAllSSDItemEventEvent();
            BoostState = boostService.GetState();
            DefragState = defragService.GetState();
            TweakState = tweakService.GetState();
            // The three recounts are async void and can return at their first await, so they may
            // still be running when the subscriptions below take effect.
            InitServicesFigures();
            // Read again here to pick up any value written to the static since construction, for
            // example by another instance's progress handler.
            BoostRealseStorage = BoosterModule.lastReleaseRam;
            SubscribeBoostProcessChangedEvent();
            SubscribeBoostTaskStateChangedEvent();
            SubscribeDefragTaskStateChangedEvent();
            SubscribeTweakTaskStateChangedEvent();
            SubscribeDefragItemSettingChangedEvent();
        }
        #endregion


        #region ini boost data off all services

        /// <summary>
        /// Starts the three recounts one after another without awaiting them; each catches and logs
        /// its own errors.
        /// </summary>
        private void InitServicesFigures()
        {
            IniBoostFigures();
            IniTweakFigures();
            IniDefragFigures();
        }

        /// <summary>
        /// Counts items flagged NeedBoost across processes, Windows services, non-Windows services
        /// and other items. Each list is fetched in its own try block, so a failing list is logged
        /// and skipped while the others still count. For example 3 processes, 2 services, no
        /// non-Windows services and 1 other item give 6.
        /// </summary>
        private async void IniBoostFigures()
        {
            // Reset first so a repeated navigation counts from zero instead of adding to the last
            // total.
            BoostItemCount = 0;
            try
            {
                List<BoostProcess> process = await boostService.GetProcesses();
                foreach (BoostProcess p in process)
                {
                    if (p.NeedBoost)
                    {
                        BoostItemCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("GetProcesses" + ex.Message + ex.StackTrace);
            }

            try
            {
                List<BoostObject> services = await boostService.GetServices();
                foreach (BoostObject s in services)
                {
                    if (s.NeedBoost)
                    {
                        BoostItemCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("GetServices" + ex.Message + ex.StackTrace);
            }

            try
            {
                List<BoostObject> nonServices = await boostService.GetNonWindowsServices();
                foreach (BoostObject s in nonServices)
                {
                    if (s.NeedBoost)
                    {
                        BoostItemCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("GetNonWindowsServices" + ex.Message + ex.StackTrace);
            }

            try
            {
                List<BoostOther> others = await boostService.GetOtherBoostItems();
                foreach (BoostOther o in others)
                {
                    if (o.NeedBoost)
                    {
                        BoostItemCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("GetOtherBoostItems" + ex.Message + ex.StackTrace);
            }
            // Both boost commands are refreshed once after all four lists, since CanBoost depends
            // on the final count.
            RaiseBoostCanExecuteChanged();
            RaiseBoostRestoreCanExecuteChanged();
        }

        /// <summary>
        /// Counts tweak items that apply to the current state. After a completed tweak it counts
        /// selected items already tweaked; otherwise in custom mode it counts selected items whose
        /// new value differs from the default, and in normal mode selected items whose default
        /// differs from the recommended value.
        /// </summary>
        private async void IniTweakFigures()
        {
            TweakItemCount = 0;
            try
            {
                List<TweakItem> items = await tweakService.GetTweakItems();
                // The custom flag is read once before the loop and applies to every item.
                bool isCustom = tweakService.GetIsCustom();
                foreach (TweakItem item in items)
                {
                    if (TweakState == TaskStates.Completed)
                    {
                        if (item.HasBeenTweaked && item.IsSelectedForTweak)
                        {
                            TweakItemCount++;
                        }
                    }

                    else if (isCustom)
                    {
                        if (item.IsSelectedForTweak && item.ValueNew != item.ValueDefault)
                        {
                            TweakItemCount++;
                        }
                    }

                    else if (item.IsSelectedForTweak && item.ValueDefault != item.RecommendValue)
                    {

                        TweakItemCount++;

                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("GetTweakItems" + ex.Message + ex.StackTrace);
            }

            // Both tweak commands are refreshed after the count, since CanTweak tests
            // TweakItemCount and CanTweakRestore tests TweakState.
            RaiseTweakRestoreCanExecuteChanged();
            RaiseTweakCanExecuteChanged();
        }

        /// <summary>
        /// Recounts defrag items on a worker thread. Inside the lock it resets both counts and
        /// tallies supported items into Completed, Ready and the total; unsupported items are
        /// skipped, and supported items in any other state count only toward the total. While
        /// Processing it also sets DefragProcess from completed over total.
        /// </summary>
        private async void IniDefragFigures()
        {
            await Task.Run(() =>
            {
                // The lock is static, so recounts from every instance run one at a time and never
                // interleave their resets and increments.
                lock (syncDefragCount)
                {
                    DefragItemCount = 0;
                    DefragedItem = 0;
                    try
                    {
                        List<DefragItem> items = defragService.GetDefragItems();
                        double allSupportedDefragCount = 0;
                        foreach (DefragItem item in items)
                        {
                            if (item.DefragSupported)
                            {
                                allSupportedDefragCount++;
                                if (item.State == TaskStates.Completed)
                                {
                                    DefragedItem++;
                                }
                                if (item.State == TaskStates.Ready)
                                {
                                    DefragItemCount++;
                                }
                            }
                        }
                        if (DefragState == TaskStates.Processing)
                        {
                            // The total is a double, so the division is done in floating point
                            // before scaling: 3 completed of 4 supported gives 0.75 * 100 = 75.
                            DefragProcess = (int)(DefragedItem / allSupportedDefragCount * 100);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error(ex.Message + ex.StackTrace);
                    }
                    // CanExecuteChanged is marshalled to the UI thread with BeginInvoke because
                    // this code runs on a worker thread; the call is queued and not waited for.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        RaiseDefragCanExecuteChanged();
                    }));
                }
            });
        }
        #endregion

        #region subscribe and unsubscribe Events

        #region Boost

        private void SubscribeBoostTaskStateChangedEvent()
        {
            // Delivered on the UI thread, so the handler can raise CanExecuteChanged directly.
            EventService.GetEvent<BoostTaskStateChangedEvent>().Subscribe(OnBoostTaskStateChanged, ThreadOption.UIThread);
        }

        private void UnSubscribeBoostTaskStateChangedEvent()
        {
            EventService.GetEvent<BoostTaskStateChangedEvent>().Unsubscribe(OnBoostTaskStateChanged);
        }

        /// <summary>
        /// Applies a boost state change: the bar and counters are adjusted first, then the state is
        /// stored and both boost commands are re-queried against it.
        /// </summary>
        private void OnBoostTaskStateChanged(TaskStates e)
        {
            // Restoring sets the bar to full so that later restore progress reports can count it
            // back down.
            if (e == TaskStates.Restoring)
            {
                BoostProcess = 100;
            }
            else if (e == TaskStates.Processing)
            {
                // A new boost clears bar, boosted count and freed memory, so the progress reports
                // that follow start from an empty display.
                BoostProcess = 0;
                BoostedItemCount = 0;
                BoostRealseStorage = 0;
            }
            BoostState = e;
            RaiseBoostCanExecuteChanged();
            RaiseBoostRestoreCanExecuteChanged();
        }
        #endregion

        #region Defrag
        private void SubscribeDefragTaskStateChangedEvent()
        {
            EventService.GetEvent<DefragTaskStateChangedEvent>().Subscribe(OnDefragTaskStateChanged, ThreadOption.UIThread);
        }

        private void UnSubscribeDefragTaskStateChangedEvent()
        {
            EventService.GetEvent<DefragTaskStateChangedEvent>().Unsubscribe(OnDefragTaskStateChanged);
        }

        /// <summary>
        /// The state is stored before the recount because IniDefragFigures reads DefragState to
        /// decide whether to compute progress. The recount is not awaited and runs on a worker, so
        /// the refresh below may still see the old counts; the recount refreshes DefragCommand
        /// again when it finishes.
        /// </summary>
        private void OnDefragTaskStateChanged(TaskStates e)
        {
            DefragState = e;
            IniDefragFigures();
            RaiseDefragCanExecuteChanged();
            RaiseStopDefragCanExecuteChanged();
            // Entering Processing sets the bar to 0 for the new run.
            if (e == TaskStates.Processing)
            {
                DefragProcess = 0;
            }
        }

        /// <summary>
        /// Static lock shared by every instance's IniDefragFigures.
        /// </summary>
        private static object syncDefragCount = new object();

        private void SubscribeDefragItemSettingChangedEvent()
        {
            // Subscribed without a thread option, so Prism calls the handler on the publisher's
            // thread.
            EventService.GetEvent<DefragItemSettingChangedEvent>().Subscribe(OnDefragItemSettingChanged);
        }

        private void UnSubscribeDefragItemSettingChangedEvent()
        {
            EventService.GetEvent<DefragItemSettingChangedEvent>().Unsubscribe(OnDefragItemSettingChanged);
        }

        /// <summary>
        /// While defrag is running, recomputes progress from completed items plus the reported
        /// item's own progress as a fraction. With 4 supported items, 1 completed and the current
        /// item at 50 percent: (1 + 0.5) / 4 * 100 = 37.5, truncated to 37. In any other state the
        /// report is ignored.
        /// </summary>
        private void OnDefragItemSettingChanged(DefragItem e)
        {
            if (DefragState == TaskStates.Processing)
            {
                double allSupportedDefragCount = 0;
                // DefragedItem is reset and recounted from the service's list on every report
                // rather than kept up incrementally.
                DefragedItem = 0;
                List<DefragItem> items = defragService.GetDefragItems();
                foreach (DefragItem item in items)
                {
                    if (item.DefragSupported)
                    {
                        allSupportedDefragCount++;
                        if (item.State == TaskStates.Completed)
                        {
                            DefragedItem++;
                        }
                    }
                }
                DefragProcess = (int)((DefragedItem + e.DefragProcess / 100d) / allSupportedDefragCount * 100);
            }

        }
        #endregion

        #region Tweak
        private void SubscribeTweakTaskStateChangedEvent()
        {
            // UI-thread delivery keeps the state and count updates on the dispatcher, although the
            // progress animations this handler starts run on the thread pool.
            EventService.GetEvent<TweakTaskStateChangedEvent>().Subscribe(OnTweakTaskStateChanged, ThreadOption.UIThread);
        }

        private void UnSubscribeTweakTaskStateChangedEvent()
        {
            EventService.GetEvent<TweakTaskStateChangedEvent>().Unsubscribe(OnTweakTaskStateChanged);
        }

        /// <summary>
        /// Maps each tweak state to the progress bar, stores the state and then recounts the tweak
        /// items, which also refreshes both tweak commands.
        /// </summary>
        private void OnTweakTaskStateChanged(TaskStates e)
        {
            if (e == TaskStates.Processing)
            {
                // Animates the bar up by 1 every 10 milliseconds from its current value to 100,
                // taking at least a second from 0. The loop tests TweakProcess on each pass, so a
                // Completed event that sets it to 100 ends the loop early.
                Task.Run(async () =>
                {
                    while (TweakProcess < 100)
                    {
                        TweakProcess++;
                        await Task.Delay(10);
                    }
                });
            }
            else if (e == TaskStates.Restoring)
            {
                // While reverting the bar animates back down to 0 in the same way.
                Task.Run(async () =>
                {
                    while (TweakProcess > 0)
                    {
                        TweakProcess--;
                        await Task.Delay(10);
                    }
                });
            }
            else if (e == TaskStates.Ready)
            {
                // Ready and Completed set the bar at once, to 0 and 100.
                TweakProcess = 0;
            }
            else if (e == TaskStates.Completed)
            {
                TweakProcess = 100;
            }
            // The state is stored before IniTweakFigures because the recount branches on
            // TweakState.
            TweakState = e;
            IniTweakFigures();
        }
        #endregion

        private void SubscribeBoostProcessChangedEvent()
        {
            // Subscribed without a thread option, so progress reports are handled on the
            // publisher's thread.
            EventService.GetEvent<BoostProcessChangedEvent>().Subscribe(OnBoostProcessChanged);
        }

        private void UnSubscribeBoostProcessChangedEvent()
        {
            EventService.GetEvent<BoostProcessChangedEvent>().Unsubscribe(OnBoostProcessChanged);
        }

        private void OnBoostProcessChanged(BoostProcessData e)
        {
            // Progress reports are handled only while boosting or restoring. Any other
            // state ignores them.
            if (BoostState == TaskStates.Processing)
            {
                // Freed memory goes both to the bound property and to the static, so a later
                // instance starts with the same figure.
                BoostRealseStorage = e.FreedRAM;
                BoosterModule.lastReleaseRam = e.FreedRAM;
                // The boosted count is scaled from the total by progress: 8 items at 25 percent
                // give 8 / 100.0 * 25 = 2, and 10 items at 33 percent give 3.3, truncated to 3.
                BoostedItemCount = (int)(BoostItemCount / 100.0 * e.MainProgress);
                BoostProcess = e.MainProgress;
            }
            else if (BoostState == TaskStates.Restoring)
            {
                // While restoring the bar counts back down as the service reports progress. At 30
                // percent the bar shows 70.
                BoostProcess = 100 - e.MainProgress;
            }
        }
        #endregion

        #region defrag ssd 

        private void SubscribeDefragAllSSDItemEventEvent()
        {
            // Subscribed before the states are read in OnNavigatedTo, and like the progress events
            // without a thread option.
            EventService.GetEvent<DefragIsAllSSDItemEvent>().Subscribe(OnDefragAllSSDItemEvent);
        }

        private void UnSubscribeDefragAllSSDItemEventEvent()
        {
            EventService.GetEvent<DefragIsAllSSDItemEvent>().Unsubscribe(OnDefragAllSSDItemEvent);
        }

        /// <summary>
        /// When the event reports that every defrag item is on an SSD, defrag is disabled; a false
        /// report enables it again.
        /// </summary>
        private void OnDefragAllSSDItemEvent(bool e)
        {
            DefragEnable = !e;
        }
        #endregion
    }
}
