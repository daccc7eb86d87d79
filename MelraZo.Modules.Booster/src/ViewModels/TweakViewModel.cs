/*
 * Backs a WPF page that lists system tweak items from an ITweakService and lets the user apply,
 * select, save, import, export and undo them. Each operation is a Prism DelegateCommand paired
 * with an IsDuring flag that disables the command while it runs, and a CanExecute check that also
 * blocks most of them while the task State is Processing. OnNavigatedTo subscribes to two events
 * and starts loading the list, and only then lets IsCustom be applied; OnNavigatedFrom clears the
 * list and unsubscribes. Loading runs off the UI thread and copies results into Datas on the
 * dispatcher under the datasObj lock, which the IsCustom setter and the item-changed handler also
 * take. RaiseCanExcuseChanged refreshes the cached optimization flag and requeries the five
 * page-wide commands after each such change.
 */
namespace MelraZo.Modules.Booster.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    using Microsoft.Practices.Prism.Commands;
    using Ixtelin.Toolkit.Controls;
    using Ixtelin.Toolkit.Language;

    using MelraZo.Common.Common;
    using MelraZo.Common.Events;
    using MelraZo.Common.Logging;
    using MelraZo.Common.Navigation;
    using MelraZo.Interfaces.Booster;
    using MelraZo.Interfaces.Booster.Event;
    using MelraZo.Interfaces.Booster.Model;
    using MelraZo.Toolkit.Interactivity;

    /// <summary>
    /// With the NonShared creation policy, MEF builds a new instance for each import, so each
    /// importer receives its own view model and its own event subscriptions.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "the namespace will not be used in other source")]
    public class TweakViewModel : PageBase
    {
        /// <summary>
        /// Property-name constants passed to OnPropertyChanged; each must match its property's name
        /// exactly for bindings to update.
        /// </summary>
        public const string DatasPropertyName = "Datas";
        private ObservableCollection<TweakItem> _datas;

        public const string StatePropertyName = "State";
        /// <summary>
        /// Mirrors the background task state pushed through TweakTaskStateChangedEvent; the import,
        /// export, undo, restore and tweak checks all refuse while it is Processing.
        /// </summary>
        private TaskStates _state;

        public const string IsCustomPropertyName = "IsCustom";
        /// <summary>
        /// True when the user edits target values (ValueNew); false when the service's
        /// RecommendValue is the target. It drives filtering, grouping, HasBeenTweaked and
        /// CanTweak.
        /// </summary>
        private bool _isCustom;

        /// <summary>
        /// Supplied from outside through TweakItemsView; the IsCustom setter and GetTweakItems
        /// dereference it, so it must be assigned before the page is navigated to.
        /// </summary>
        private CollectionViewSource _tweakItemsView;

        /// <summary>
        /// Lock object guarding Datas between the rebuild in GetTweakItems and the in-place edits
        /// made by the IsCustom setter and OnTweakItemSettingChanged.
        /// </summary>
        private object datasObj = new object();

        private ITweakService service;

        /// <summary>
        /// Cached result of service.CheckIfOptimized, read by CanUndoIxtelinTweaks; refreshed on
        /// navigation and by every RaiseCanExcuseChanged call.
        /// </summary>
        private bool isOptimized;

        /// <summary>
        /// Gate for the IsCustom setter: false until OnNavigatedTo has subscribed and started
        /// loading, and false again after OnNavigatedFrom, so assignments outside that window are
        /// ignored.
        /// </summary>
        private bool isInit;

        public const string IsDuringImportPropertyName = "IsDuringImport";
        private bool _isDuringImport;

        private DelegateCommand _importCommand;

        public const string IsDuringExportPropertyName = "IsDuringExport";
        private bool _isDuringExport;

        private DelegateCommand _exportCommand;

        public const string IsDuringUndoIxtelinTweaksPropertyName = "IsDuringUndoIxtelinTweaks";
        private bool _isDuringUndoIxtelinTweaks;

        private DelegateCommand _undoIxtelinTweaksCommand;

        public const string IsDuringRestoreWindowsSettingPropertyName = "IsDuringRestoreWindowsSetting";
        private bool _isDuringRestoreWindowsSetting;

        private DelegateCommand _restoreWindowsSettingCommand;

        public const string IsDuringTweakPropertyName = "IsDuringTweak";
        private bool _isDuringTweak;

        private DelegateCommand _tweakCommand;

        public const string IsDuringSaveTweakItemPropertyName = "IsDuringSaveTweakItem";
        private bool _isDuringSaveTweakItem;

        private DelegateCommand<TweakItem> _saveTweakItemCommand;

        public const string IsDuringSwitchSelectedStatePropertyName = "IsDuringSwitchSelectedState";
        private bool _isDuringSwitchSelectedState;

        private DelegateCommand<TweakItem> _switchSelectedStateCommand;

        [ImportingConstructor]
        public TweakViewModel(ITweakService service)
        {
            this.service = service;

            // Datas is never null after construction; CanExport and CanTweak read Datas.Count
            // without checking for null.
            this.Datas = new ObservableCollection<TweakItem>();
            this.State = TaskStates.Ready;
            // isInit is still false here, so the setter returns at once and _isCustom keeps its
            // default false; the stored mode is applied in OnNavigatedTo.
            this.IsCustom = false;
        }


        public ObservableCollection<TweakItem> Datas
        {
            get { return this._datas; }

            set
            {
                // Reference comparison: assigning the same collection raises nothing, while a
                // different collection raises the Datas change so bindings switch to it.
                if (this._datas == value)
                {
                    return;
                }

                this._datas = value;
                this.OnPropertyChanged(DatasPropertyName);
            }
        }

        public TaskStates State
        {
            get { return this._state; }
            set
            {
                if (this._state == value)
                {
                    return;
                }

                this._state = value;
                this.OnPropertyChanged(StatePropertyName);
            }
        }

        public bool IsCustom
        {
            get { return this._isCustom; }

            set
            {
                // Both a repeated value and a call before initialization are ignored; the latter
                // also skips service.SetIsCustom and any use of _tweakItemsView.
                if (this._isCustom == value || !this.isInit)
                {
                    return;
                }

                this._isCustom = value;
                this.service.SetIsCustom(value);

                // Turning custom mode on adds one grouping by HasBeenTweaked only when none
                // exists; every other case, including turning it off, clears all groupings.
                // Example: off to on with no groups leaves one group description; on to off leaves
                // zero.
                if (this._isCustom && this._tweakItemsView.GroupDescriptions.Count == 0)
                {
                    this._tweakItemsView.GroupDescriptions.Add(new PropertyGroupDescription("HasBeenTweaked"));
                }
                else
                {
                    this._tweakItemsView.GroupDescriptions.Clear();
                }

                // Removing before adding leaves exactly one Filter handler attached however often
                // this runs; TweakItemsView_Filter reads IsCustom, so it sees the value already
                // stored above.
                this._tweakItemsView.Filter -= this.TweakItemsView_Filter;
                this._tweakItemsView.Filter += this.TweakItemsView_Filter;

                lock (datasObj)
                {
                    // HasBeenTweaked compares against a different target in each mode, so every
                    // item is recomputed under the lock after the switch.
                    this.ResetIsTweaked();
                }

                this.OnPropertyChanged(IsCustomPropertyName);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "it can be changed by outside.")]
        public CollectionViewSource TweakItemsView
        {
            get { return this._tweakItemsView; }

            set
            {
                // Setting it raises no change notification; the filter and grouping are attached
                // later by the IsCustom setter and GetTweakItems.
                if (value != this._tweakItemsView)
                {
                    this._tweakItemsView = value;
                }
            }
        }

        public bool IsDuringImport
        {
            get { return this._isDuringImport; }
        }

        /// <summary>
        /// Created on first read and reused afterwards; CanImport is evaluated again whenever
        /// RaiseImportCanExecuteChanged runs.
        /// </summary>
        public ICommand ImportCommand
        {
            get
            {
                if (this._importCommand == null)
                {
                    this._importCommand = new DelegateCommand(this.Import, this.CanImport);
                }

                return this._importCommand;
            }
        }


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="show pop up need catch common exception.")]
        private async void Import()
        {
            // Declared outside the try so the finally block can close the chosen file's stream
            // even when the import throws.
            FileDialogResult dialogResult = null;
            try
            {
                // Marks the import as running before the dialog opens, which disables
                // ImportCommand through CanImport until the finally block clears it.
                this.SetIsDuringImport(true);
                dialogResult = FileDialogHelper.ShowOpenFileDialog(
                                        "Xml documents (.xml)|*.xml",
                                        ".xml",
                                         Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                // A cancelled dialog returns through the finally block, which still resets the
                // flag.
                if (!dialogResult.IsValid)
                {
                    return;
                }

                var r = this.service.ImportTweakConfiguration(dialogResult.Stream);
                // The service reports problems as a language-resource key; null or empty means
                // success, while any other key is shown to the user and the list is left as it
                // was.
                var errorMessageKey = await r;
                if (!string.IsNullOrEmpty(errorMessageKey))
                {
                    MelraZoMessageBox.Show(LanguageService.GetText("Information", TextCases.Sentence), LanguageService.GetText(errorMessageKey));
                    return;
                }

                // GetTweakItems is async void, so the import finishes and clears its flag before
                // the reloaded list arrives.
                this.GetTweakItems();
            }
            catch (Exception ex)
            {
                // Any exception, whether from the dialog, the service or the await, is shown to
                // the user as a wrong file format and logged.
                MelraZoMessageBox.Show(LanguageService.GetText("Information", TextCases.Sentence), LanguageService.GetText("Booster_Tweak_WrongFileFormat"));
                LogService.Error("Import failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                if (dialogResult != null && dialogResult.Stream != null)
                {
                    dialogResult.Stream.Close();
                }

                this.SetIsDuringImport(false);
            }
        }

        private bool CanImport()
        {
            return !this._isDuringImport && this.State != TaskStates.Processing;
        }

        private void SetIsDuringImport(bool isDuring)
        {
            // The field is set before CanExecuteChanged is raised so the requery reads the new
            // value; the other Set methods follow the same order.
            this._isDuringImport = isDuring;
            this.RaiseImportCanExecuteChanged();
            this.OnPropertyChanged(IsDuringImportPropertyName);
        }

        private void RaiseImportCanExecuteChanged()
        {
            // The command is created lazily by ImportCommand; until a binding has read it there is
            // nothing to notify.
            if (this._importCommand != null)
            {
                this._importCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsDuringExport
        {
            get { return this._isDuringExport; }
        }

        public ICommand ExportCommand
        {
            get
            {
                if (this._exportCommand == null)
                {
                    this._exportCommand = new DelegateCommand(this.Export, this.CanExport);
                }

                return this._exportCommand;
            }
        }


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "show pop up need catch common exception.")]
        private async void Export()
        {
            FileDialogResult dialogResult = null;
            try
            {
                this.SetIsDuringExport(true);
                string defaultFileName = LanguageService.GetText("Booster_Tweak_ExportDefaultFileName");
                string filterText = string.Format(
                    "{0} (.xml)|*.xml",
                    LanguageService.GetText("Booster_Tweak_ExportTitle", TextCases.Sentence));
                dialogResult = FileDialogHelper.ShowSaveFileDialog(defaultFileName, filterText, ".xml", Environment.GetFolderPath(Environment.SpecialFolder.Personal), true);
                // Cancelling clears the flag and returns directly, so neither the file-open step
                // nor the final finally block below is reached.
                if (!dialogResult.IsValid)
                {
                    this.SetIsDuringExport(false);
                    return;
                }

                // The service writes the configuration into the stream the dialog opened; that
                // stream is closed only in the second try's finally block.
                await this.service.ExportTweakConfiguration(dialogResult.Stream);
            }
            catch (Exception ex)
            {
                MelraZoMessageBox.Show(LanguageService.GetText("Information", TextCases.Sentence), LanguageService.GetText("Booster_Tweak_ExportFailed"));
                LogService.Error("Export failed:" + ex.Message + ex.StackTrace);
            }

            // After the export attempt, the chosen file is opened with its associated application;
            // a failure to launch is ignored, and the finally block then closes the stream and
            // clears the flag.
            try
            {
                System.Diagnostics.Process.Start(dialogResult.FileName);
            }
            catch
            {
            }
            finally
            {
                if (dialogResult != null && dialogResult.Stream != null)
                {
                    dialogResult.Stream.Close();
                }

                this.SetIsDuringExport(false);
            }
        }

        private bool CanExport()
        {
            // Export also needs at least one loaded item. Example: right after OnNavigatedTo,
            // before GetTweakItems has filled Datas, Count is 0 and the command stays disabled
            // until RaiseCanExcuseChanged runs after loading.
            return !this._isDuringExport
                && this.State != TaskStates.Processing
                && this.Datas.Count > 0;
        }

        private void SetIsDuringExport(bool isDuring)
        {
            this._isDuringExport = isDuring;
            this.RaiseExportCanExecuteChanged();
            this.OnPropertyChanged(IsDuringExportPropertyName);
        }

        private void RaiseExportCanExecuteChanged()
        {
            if (this._exportCommand != null)
            {
                this._exportCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsDuringUndoIxtelinTweaks
        {
            get { return this._isDuringUndoIxtelinTweaks; }
        }

        public ICommand UndoIxtelinTweaksCommand
        {
            get
            {
                if (this._undoIxtelinTweaksCommand == null)
                {
                    this._undoIxtelinTweaksCommand = new DelegateCommand(this.UndoIxtelinTweaks, this.CanUndoIxtelinTweaks);
                }

                return this._undoIxtelinTweaksCommand;
            }
        }


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "show pop up need catch common exception.")]
        private async void UndoIxtelinTweaks()
        {
            try
            {
                this.SetIsDuringUndoIxtelinTweaks(true);

                // Once the service has restored its defaults, the list is reloaded so the page
                // shows the restored values; failures are only logged and no message is shown.
                await this.service.RestoreToIxtelinDefault();

                this.GetTweakItems();
            }
            catch (Exception ex)
            {
                LogService.Error("UndoIxtelinTweaks failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                this.SetIsDuringUndoIxtelinTweaks(false);
            }
        }

        private bool CanUndoIxtelinTweaks()
        {
            // Undo is offered only when the cached isOptimized is true, so it depends on
            // RaiseCanExcuseChanged or navigation having refreshed that flag.
            return !this._isDuringUndoIxtelinTweaks
                && this.State != TaskStates.Processing
                && this.isOptimized;
        }

        private void SetIsDuringUndoIxtelinTweaks(bool isDuring)
        {
            this._isDuringUndoIxtelinTweaks = isDuring;
            this.RaiseUndoIxtelinTweaksCanExecuteChanged();
            this.OnPropertyChanged(IsDuringUndoIxtelinTweaksPropertyName);
        }

        private void RaiseUndoIxtelinTweaksCanExecuteChanged()
        {
            if (this._undoIxtelinTweaksCommand != null)
            {
                this._undoIxtelinTweaksCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsDuringRestoreWindowsSetting
        {
            get { return this._isDuringRestoreWindowsSetting; }
        }

        public ICommand RestoreWindowsSettingCommand
        {
            get
            {
                if (this._restoreWindowsSettingCommand == null)
                {
                    this._restoreWindowsSettingCommand = new DelegateCommand(this.RestoreWindowsSetting, this.CanRestoreWindowsSetting);
                }

                return this._restoreWindowsSettingCommand;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "show pop up need catch common exception.")]
        private async void RestoreWindowsSetting()
        {
            try
            {
                this.SetIsDuringRestoreWindowsSetting(true);

                await this.service.RestoreToWindowsDefault();

                this.GetTweakItems();
            }
            catch (Exception ex)
            {
                LogService.Error("RestoreWindowsSetting failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                this.SetIsDuringRestoreWindowsSetting(false);
            }
        }

        private bool CanRestoreWindowsSetting()
        {
            // Unlike undo, restoring Windows settings needs neither a prior optimization nor any
            // loaded items.
            return !this._isDuringRestoreWindowsSetting
                && this.State != TaskStates.Processing;
        }

        private void SetIsDuringRestoreWindowsSetting(bool isDuring)
        {
            this._isDuringRestoreWindowsSetting = isDuring;
            this.RaiseRestoreWindowsSettingCanExecuteChanged();
            this.OnPropertyChanged(IsDuringRestoreWindowsSettingPropertyName);
        }

        private void RaiseRestoreWindowsSettingCanExecuteChanged()
        {
            if (this._restoreWindowsSettingCommand != null)
            {
                this._restoreWindowsSettingCommand.RaiseCanExecuteChanged();
            }
        }


        public bool IsDuringTweak
        {
            get { return this._isDuringTweak; }
        }

        public ICommand TweakCommand
        {
            get
            {
                if (this._tweakCommand == null)
                {
                    this._tweakCommand = new DelegateCommand(this.Tweak, this.CanTweak);
                }

                return this._tweakCommand;
            }
        }


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "show pop up need catch common exception.")]
        private async void Tweak()
        {
            try
            {
                this.SetIsDuringTweak(true);

                // The current IsCustom value is passed to the service, and the list is reloaded
                // afterwards to show the resulting values.
                await this.service.StartTweak(this.IsCustom);

                this.GetTweakItems();
            }
            catch (Exception ex)
            {
                LogService.Error("Tweak failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                this.SetIsDuringTweak(false);
            }
        }

        private bool CanTweak()
        {
            // A tweak has work to do only if some item is both selected and has a default that
            // differs from the target for the current mode. Example: in non-custom mode, a
            // selected item whose default differs from its recommended value makes hasChanges
            // true; deselecting it, or leaving only items whose default already equals the
            // recommended value, makes it false.
            bool hasChanges = false;
            if (this.IsCustom)
            {
                hasChanges = this.Datas.Any(t => { return t.ValueDefault != t.ValueNew && t.IsSelectedForTweak; });
            }
            else
            {
                hasChanges = this.Datas.Any(t => { return t.ValueDefault != t.RecommendValue && t.IsSelectedForTweak; });
            }

            // All four conditions must hold: no tweak running, no task Processing, a non-empty
            // list and at least one selected change.
            return !this._isDuringTweak
                && this.State != TaskStates.Processing
                && this.Datas.Count > 0
                && hasChanges;
        }

        private void SetIsDuringTweak(bool isDuring)
        {
            this._isDuringTweak = isDuring;
            this.RaiseTweakCanExecuteChanged();
            this.OnPropertyChanged(IsDuringTweakPropertyName);
        }

        private void RaiseTweakCanExecuteChanged()
        {
            if (this._tweakCommand != null)
            {
                this._tweakCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsDuringSaveTweakItem
        {
            get { return this._isDuringSaveTweakItem; }
        }

        public ICommand SaveTweakItemCommand
        {
            get
            {
                if (this._saveTweakItemCommand == null)
                {
                    this._saveTweakItemCommand = new DelegateCommand<TweakItem>(this.SaveTweakItem, this.CanSaveTweakItem);
                }

                return this._saveTweakItemCommand;
            }
        }


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "show pop up need catch common exception.")]
        private async void SaveTweakItem(TweakItem e)
        {
            try
            {
                this.SetIsDuringSaveTweakItem(true);

                // A null item or a running task skips the service update, but the commands are
                // still requeried so the buttons reflect the current items.
                if (e != null && this.State != TaskStates.Processing)
                {
                    await this.service.UpdateTweakItem(e);
                }

                this.RaiseCanExcuseChanged();
            }
            catch (Exception ex)
            {
                LogService.Error("SaveTweakItem failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                this.SetIsDuringSaveTweakItem(false);
            }
        }

        private bool CanSaveTweakItem(TweakItem e)
        {
            // The item argument is ignored; only a save already in progress disables the command.
            return !this._isDuringSaveTweakItem;
        }

        private void SetIsDuringSaveTweakItem(bool isDuring)
        {
            this._isDuringSaveTweakItem = isDuring;
            this.RaiseSaveTweakItemCanExecuteChanged();
            this.OnPropertyChanged(IsDuringSaveTweakItemPropertyName);
        }

        private void RaiseSaveTweakItemCanExecuteChanged()
        {
            if (this._saveTweakItemCommand != null)
            {
                this._saveTweakItemCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsDuringSwitchSelectedState
        {
            get { return this._isDuringSwitchSelectedState; }
        }

        public ICommand SwitchSelectedStateCommand
        {
            get
            {
                if (this._switchSelectedStateCommand == null)
                {
                    this._switchSelectedStateCommand = new DelegateCommand<TweakItem>(this.SwitchSelectedState, this.CanSwitchSelectedState);
                }

                return this._switchSelectedStateCommand;
            }
        }


        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "show pop up need catch common exception.")]
        private void SwitchSelectedState(TweakItem e)
        {
            try
            {
                // The method is synchronous, so the flag is set and cleared within one call and
                // only blocks re-entry during that call.
                this.SetIsDuringSwitchSelectedState(true);

                if (e != null && this.State != TaskStates.Processing)
                {
                    // The flag is flipped on the item before the service call, so the service
                    // receives the new selection state.
                    e.IsSelectedForTweak = !e.IsSelectedForTweak;
                    this.service.SwitchSelectedTweakItem(e);
                }
            }
            catch (Exception ex)
            {
                LogService.Error("SwitchSelectedState failed:" + ex.Message + ex.StackTrace);
            }
            finally
            {
                this.SetIsDuringSwitchSelectedState(false);
            }
        }

        private bool CanSwitchSelectedState(TweakItem e)
        {
            return !this._isDuringSwitchSelectedState;
        }

        private void SetIsDuringSwitchSelectedState(bool isDuring)
        {
            this._isDuringSwitchSelectedState = isDuring;
            this.RaiseSwitchSelectedStateCanExecuteChanged();
            this.OnPropertyChanged(IsDuringSwitchSelectedStatePropertyName);
        }

        private void RaiseSwitchSelectedStateCanExecuteChanged()
        {
            if (this._switchSelectedStateCommand != null)
            {
                this._switchSelectedStateCommand.RaiseCanExecuteChanged();
            }
        }

        #region overrides

        public override void OnNavigatedFrom(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            // The list is emptied and both events are unsubscribed, so handlers no longer edit it
            // while the page is away; with isInit false, later IsCustom assignments do nothing
            // until the next navigation.
            this.Datas.Clear();
            this.UnSubscribeTweakItemSettingChangedEvent();
            this.UnSubscribeTweakTaskStateChangedEvent();
            this.isInit = false;
        }

        public override void OnNavigatedTo(Microsoft.Practices.Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Order matters: the optimization flag and both subscriptions are in place before
            // loading starts, and isInit is set only after that, because the IsCustom setter
            // returns early while it is false.
            this.isOptimized = this.service.CheckIfOptimized();
            this.SubscribeTweakItemSettingChangedEvent();
            this.SubscribeTweakTaskStateChangedEvent();
            this.GetTweakItems();

            this.isInit = true;
            // Applies the stored mode. If it equals the kept _isCustom, the setter returns early,
            // and attaching the filter and recomputing HasBeenTweaked are left to GetTweakItems
            // once loading completes.
            this.IsCustom = this.service.GetIsCustom();
        }

        #endregion overrides

        #region private method

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "a error should not stop whole process.")]
        private async void GetTweakItems()
        {
            // The service call runs on a thread-pool thread; the results are copied into Datas on
            // the dispatcher because a bound ObservableCollection must be changed on the UI
            // thread.
            await Task.Run(async () =>
            {
                try
                {
                    List<TweakItem> items = await this.service.GetTweakItems();
                    // A null result leaves the current list unchanged.
                    if (items != null)
                    {
                        await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lock (datasObj)
                            {
                                // Clearing and re-adding keeps the same collection instance, so
                                // bindings and the CollectionViewSource stay attached;
                                // HasBeenTweaked is recomputed for the new items before the view
                                // is refreshed.
                                this.Datas.Clear();
                                foreach (var item in items)
                                {
                                    this.Datas.Add(item);
                                }

                                this.ResetIsTweaked();
                                // View may still be null if no view has been created yet, hence
                                // the null-conditional call.
                                this._tweakItemsView.View?.Refresh();

                                this._tweakItemsView.Filter -= this.TweakItemsView_Filter;
                                this._tweakItemsView.Filter += this.TweakItemsView_Filter;
                            }
                        }));
                    }

                    // This call runs on the thread-pool thread after the awaited dispatcher work
                    // has completed; a second call follows once the whole task has finished.
                    this.RaiseCanExcuseChanged();
                }
                catch (Exception ex)
                {
                    // Errors are only logged, leaving Datas as it was.
                    LogService.Error("get tweak item failed:" + ex.Message + ex.StackTrace);
                }
            });

            this.RaiseCanExcuseChanged();
        }

        private void TweakItemsView_Filter(object sender, FilterEventArgs e)
        {
            // Custom mode shows every item; otherwise an item whose default already equals its
            // recommended value is hidden, matching how CanTweak leaves such items out. Example:
            // default equal to recommended gives hidden; different values give shown.
            if (this.IsCustom)
            {
                e.Accepted = true;
                return;
            }

            var item = e.Item as TweakItem;
            if (item.ValueDefault == item.RecommendValue)
            {
                e.Accepted = false;
                return;
            }

            e.Accepted = true;
        }

        /// <summary>
        /// HasBeenTweaked becomes true when an item's default already equals the current target,
        /// ValueNew in custom mode and RecommendValue otherwise; each caller holds datasObj.
        /// </summary>
        private void ResetIsTweaked()
        {
            if (this.Datas == null)
            {
                return;
            }

            for (int i = 0; i < this.Datas.Count; i++)
            {
                if (this.IsCustom)
                {
                    this.Datas[i].HasBeenTweaked = this.Datas[i].ValueDefault == this.Datas[i].ValueNew;
                }
                else
                {
                    this.Datas[i].HasBeenTweaked = this.Datas[i].ValueDefault == this.Datas[i].RecommendValue;
                }
            }

            // The commands are requeried because CanTweak depends on the same value comparisons.
            this.RaiseCanExcuseChanged();
        }

        /// <summary>
        /// isOptimized is re-read first, so CanUndoIxtelinTweaks sees the current service state when
        /// the commands requery. The save and switch commands are not raised here because they only
        /// depend on their own flags.
        /// </summary>
        private void RaiseCanExcuseChanged()
        {
            this.isOptimized = this.service.CheckIfOptimized();
            this.RaiseExportCanExecuteChanged();
            this.RaiseImportCanExecuteChanged();
            this.RaiseRestoreWindowsSettingCanExecuteChanged();
            this.RaiseTweakCanExecuteChanged();
            this.RaiseUndoIxtelinTweaksCanExecuteChanged();
        }

        private void SubscribeTweakItemSettingChangedEvent()
        {
            // ThreadOption.UIThread delivers the handler on the UI thread, so it may edit the
            // bound Datas directly.
            EventService.GetEvent<TweakItemSettingChangedEvent>().Subscribe(this.OnTweakItemSettingChanged, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        }

        private void UnSubscribeTweakItemSettingChangedEvent()
        {
            EventService.GetEvent<TweakItemSettingChangedEvent>().Unsubscribe(this.OnTweakItemSettingChanged);
        }

        /// <summary>
        /// Finds the loaded item with the event's Code and copies its edited fields onto it; an
        /// unknown Code changes nothing. The HasBeenTweaked value copied from the event is then
        /// recomputed by ResetIsTweaked.
        /// </summary>
        private void OnTweakItemSettingChanged(TweakItem e)
        {
            lock (datasObj)
            {
                var item = this.Datas.FirstOrDefault(data => { return e.Code == data.Code; });
                if (item != default(TweakItem))
                {
                    item.ValueNew = e.ValueNew;
                    item.IsSelectedForTweak = e.IsSelectedForTweak;
                    item.HasBeenTweaked = e.HasBeenTweaked;

                    this.ResetIsTweaked();
                    // Removing the item and reinserting it at the same index raises collection
                    // changes, so the view applies its filter and grouping to that item again.
                    int itemIndex = this.Datas.IndexOf(item);
                    this.Datas.Remove(item);
                    this.Datas.Insert(itemIndex, item);
                }
            }

            this.RaiseCanExcuseChanged();
        }

        private void SubscribeTweakTaskStateChangedEvent()
        {
            EventService.GetEvent<TweakTaskStateChangedEvent>().Subscribe(this.OnTweakTaskStateChanged, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
        }

        private void UnSubscribeTweakTaskStateChangedEvent()
        {
            EventService.GetEvent<TweakTaskStateChangedEvent>().Unsubscribe(this.OnTweakTaskStateChanged);
        }

        /// <summary>
        /// Stores the published state, which the page-wide CanExecute checks read, and then
        /// requeries those commands.
        /// </summary>
        private void OnTweakTaskStateChanged(TaskStates e)
        {
            this.State = e;
            this.RaiseCanExcuseChanged();
        }

        #endregion private method
    }
}
