/*
 * Runs a diagnosis through the injected IDiagnoseService and builds a plain-text report from the
 * messages it publishes. On navigation in, it reads the service's state and subscribes to three
 * events: message, progress and state change. If a run is under way or finished, it rebuilds the
 * report header and body from the service's stored messages. On navigation out it unsubscribes.
 * The state-change handler writes the header when processing starts and the footer when it
 * completes, then re-evaluates Start, Stop, Copy and Export, whose availability depends on
 * DiagnoseState and on each command's own busy flag.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common;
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

namespace MelraZo.Modules.Booster.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GenerateDiagnoseViewModel : PageBase
    {
        /// <summary>
        /// Set once by the constructor; used for Start, Stop, GetState and GetCurrentMessages.
        /// </summary>
        private IDiagnoseService service = null;
        /// <summary>
        /// Lock shared by the replay loop in Init and by OnDiagnoseMessageNoticed, so body lines
        /// appended to Report from the two paths don't interleave.
        /// </summary>
        private object updateObj = new object();

        [ImportingConstructor]
        public GenerateDiagnoseViewModel(IDiagnoseService service)
        {
            this.service = service;
        }

        #region 属性

        public const string ReportPropertyName = "Report";
        private string _report = null;

        /// <summary>
        /// Full report text, assembled by GenerateReportHeader (which replaces it), GenerateBody
        /// and GenerateReportEnd (which append); the setter raises PropertyChanged only when the
        /// text really changes.
        /// </summary>
        public string Report
        {
            get
            {
                return this._report;
            }
            set
            {
                if (this._report == value)
                {
                    return;
                }

                this._report = value;
                OnPropertyChanged(ReportPropertyName);
            }
        }

        public const string DiagnoseStatePropertyName = "DiagnoseState";
        /// <summary>
        /// Read by every command's CanExecute; the setter raises only PropertyChanged, so command
        /// availability is refreshed separately by OnDiagnoseTaskState.
        /// </summary>
        private TaskStates _diagnoseState;

        public TaskStates DiagnoseState
        {
            get
            {
                return _diagnoseState;
            }
            set
            {
                if (_diagnoseState == value)
                {
                    return;
                }

                _diagnoseState = value;
                OnPropertyChanged(DiagnoseStatePropertyName);
            }
        }

        public const string ProcessPropertyName = "Process";
        private double _process;

        /// <summary>
        /// Mirrors the value carried by DiagnoseProcessChangedEvent; its range is whatever the
        /// publisher sends.
        /// </summary>
        public double Process
        {
            get
            {
                return _process;
            }
            set
            {
                if (_process == value)
                {
                    return;
                }

                _process = value;
                OnPropertyChanged(ProcessPropertyName);
            }
        }

        public const string IsDuringStartPropertyName = "IsDuringStart";
        private bool _isDuringStart;

        /// <summary>
        /// Read-only for bindings; changed only through SetIsDuringStart so that CanExecuteChanged
        /// and PropertyChanged follow each change.
        /// </summary>
        public bool IsDuringStart
        {
            get
            {
                return _isDuringStart;
            }
        }
        #endregion

        #region 开始生成诊断命令

        private DelegateCommand _startCommand;

        /// <summary>
        /// Created lazily on first read, which is why RaiseStartCanExecuteChanged checks for null.
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                return this._startCommand ??
                       (this._startCommand = new DelegateCommand(Start, CanStart));
            }
        }

        /// <summary>
        /// async void because it is the command's execute delegate; any exception is caught and
        /// logged here. The busy flag stays set across the await, so Start stays disabled until
        /// service.Start's task ends, and finally clears it even on failure.
        /// </summary>
        private async void Start()
        {
            try
            {
                SetIsDuringStart(true);
                // Clears the previous run's text; the new header is written by OnDiagnoseTaskState
                // when the Processing state arrives.
                Report = "";
                await service.Start();

            }
            catch (Exception e)
            {
                LogService.Error("Start failed:" + e.Message + e.StackTrace);
            }
            finally
            {
                SetIsDuringStart(false);
            }

        }

        /// <summary>
        /// Example: with no start call pending and DiagnoseState Processing, this returns false;
        /// once the state changes to Completed, it returns true again.
        /// </summary>
        private bool CanStart()
        {
            return !this._isDuringStart && DiagnoseState != TaskStates.Processing;
        }

        private void SetIsDuringStart(bool isDuring)
        {
            this._isDuringStart = isDuring;
            RaiseStartCanExecuteChanged();
            OnPropertyChanged(IsDuringStartPropertyName);
        }

        private void RaiseStartCanExecuteChanged()
        {
            if (this._startCommand != null)
            {
                this._startCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        #region 取消生成诊断命令


        public const string IsDuringStopPropertyName = "IsDuringStop";
        private bool _isDuringStop;

        public bool IsDuringStop
        {
            get
            {
                return _isDuringStop;
            }
        }

        private DelegateCommand _stopCommand;

        public ICommand StopCommand
        {
            get
            {
                return this._stopCommand ??
                       (this._stopCommand = new DelegateCommand(Stop, CanStop));
            }
        }

        /// <summary>
        /// The busy flag is set and cleared around a single call to service.Stop that is not
        /// awaited, so it only covers that call; exceptions are logged.
        /// </summary>
        private void Stop()
        {
            try
            {
                SetIsDuringStop(true);
                service.Stop();
                
            }
            catch (Exception e)
            {
                LogService.Error("Stop failed:" + e.Message + e.StackTrace);
            }
            finally
            {
                SetIsDuringStop(false);
            }
        }

        /// <summary>
        /// Stop is offered only while a run is Processing and no stop call is in progress.
        /// </summary>
        private bool CanStop()
        {
            return !_isDuringStop && DiagnoseState == TaskStates.Processing;
        }

        private void SetIsDuringStop(bool isDuring)
        {
            this._isDuringStop = isDuring;
            RaiseStopCanExecuteChanged();
            OnPropertyChanged(IsDuringStopPropertyName);
        }

        private void RaiseStopCanExecuteChanged()
        {
            if (this._stopCommand != null)
            {
                this._stopCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region 复制到粘贴板命令

        public const string IsDuringCopyPropertyName = "IsDuringCopy";
        private bool _isDuringCopy;

        public bool IsDuringCopy
        {
            get
            {
                return _isDuringCopy;
            }
        }

        private DelegateCommand _copyCommand;

        public ICommand CopyCommand
        {
            get
            {
                return this._copyCommand ??
                       (this._copyCommand = new DelegateCommand(Copy, CanCopy));
            }
        }

        /// <summary>
        /// Replaces the clipboard contents with the whole report. Any exception from the clipboard
        /// calls is logged and shown to the user as a localized notification. The busy flag is
        /// cleared in finally either way.
        /// </summary>
        private void Copy()
        {
            try
            {
                SetIsDuringCopy(true);

                Clipboard.Clear();
                Clipboard.SetDataObject(Report);

            }
            catch (Exception e)
            {
                LogService.Error("Copy failed:" + e.Message + e.StackTrace);
                var info = new Notification()
                {
                    Title = LanguageService.GetText("Information", TextCases.Upper),
                    Content = LanguageService.GetText("Booster_Diagnose_CopyReportFailed"),
                };

                MelraZoMessageBox.ShowAsync(info);
            }
            finally
            {
                SetIsDuringCopy(false);
            }
        }

        /// <summary>
        /// Copying is possible only after the run has Completed, so the report already has its
        /// footer.
        /// </summary>
        private bool CanCopy()
        {
            return !_isDuringCopy && DiagnoseState == TaskStates.Completed;
        }

        private void SetIsDuringCopy(bool isDuring)
        {
            this._isDuringCopy = isDuring;
            RaiseCopyCanExecuteChanged();
            OnPropertyChanged(IsDuringCopyPropertyName);
        }

        private void RaiseCopyCanExecuteChanged()
        {
            if (this._copyCommand != null)
            {
                this._copyCommand.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region 导出报告命令

        public const string IsDuringExportPropertyName = "IsDuringExport";
        private bool _isDuringExport;

        public bool IsDuringExport
        {
            get
            {
                return _isDuringExport;
            }
        }

        private DelegateCommand _exportCommand;

        public ICommand ExportCommand
        {
            get
            {
                return this._exportCommand ??
                       (this._exportCommand = new DelegateCommand(Export, CanExport));
            }
        }

        /// <summary>
        /// Asks for a .txt target in the Personal folder, writes Report to the dialog's stream as
        /// UTF-8, then opens the saved file with its associated program. A cancelled dialog returns
        /// early; finally still clears the busy flag.
        /// </summary>
        private void Export()
        {
            FileDialogResult result = null;
            try
            {
                SetIsDuringExport(true);

                var fileName = LanguageService.GetText(@"Booster_Diagnose_ReportName");
                // Save-dialog filter in "display|pattern" form, for example "<localized title>
                // (.txt)|*.txt".
                var filter = string.Format(@"{0} (.txt)|*.txt", LanguageService.GetText(@"Booster_Diagnose_ReportTitle"));
                result = FileDialogHelper.ShowSaveFileDialog(fileName, filter, ".txt",
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal), true);
                // Stops here when the user did not choose a file; nothing is written.
                if (!result.IsValid)
                {
                    return;
                }

                using (var sw = new StreamWriter(result.Stream, Encoding.UTF8))
                {
                    sw.WriteLine(Report);
                }
                // Starts the file by name, so the shell opens it with the program registered for
                // .txt.
                System.Diagnostics.Process.Start(result.FileName);

            }
            catch (Exception e)
            {
                LogService.Error("Export failed:" + e.Message + e.StackTrace);
                var info = new Notification()
                {
                    Title = LanguageService.GetText("Information", TextCases.Upper),
                    Content = LanguageService.GetText("Booster_Diagnose_ExportFailed"),
                };

                MelraZoMessageBox.ShowAsync(info);
            }
            finally
            {
                SetIsDuringExport(false);
                // Closes the dialog's stream when one was returned, which covers paths where the
                // writer was never created.
                if (result != null && result.Stream != null)
                {
                    result.Stream.Close();
                }
            }
        }

        /// <summary>
        /// Exporting, like copying, needs a Completed run.
        /// </summary>
        private bool CanExport()
        {
            return !_isDuringExport && DiagnoseState == TaskStates.Completed;
        }

        private void SetIsDuringExport(bool isDuring)
        {
            this._isDuringExport = isDuring;
            RaiseExportCanExecuteChanged();
            OnPropertyChanged(IsDuringExportPropertyName);
        }

        private void RaiseExportCanExecuteChanged()
        {
            if (this._exportCommand != null)
            {
                this._exportCommand.RaiseCanExecuteChanged();
            }
        }



        #endregion

        #region 页面生命周期

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Runs after the base handling so the page state is restored before the report is
            // rebuilt.
            Init();
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            // Drops the event subscriptions so a page that has been left stops receiving report
            // updates.
            Dispose1();
        }

        /// <summary>
        /// Reads the current state first, subscribes, then replays stored messages. A page opened
        /// during or after a run therefore shows the same report as one that watched it live.
        /// </summary>
        private void Init()
        {
            DiagnoseState = service.GetState();

            SubscribeDiagnoseMessageNoticedEvent();
            SubscribeDiagnoseProcessChangedEvent();
            SubscribeDiagnoseTaskStateChangedEvent();
            // Any other state leaves Report untouched.
            if (DiagnoseState == TaskStates.Processing || DiagnoseState == TaskStates.Completed)
            {
                // Assigns rather than appends, so any text from an earlier visit is discarded
                // before the replay.
                GenerateReportHeader();
                lock (updateObj)
                {
                    var items = service.GetCurrentMessages();
                    foreach (var item in items)
                    {
                        GenerateBody(item);
                    }
                }

                if (DiagnoseState == TaskStates.Completed)
                {
                    GenerateReportEnd();
                }
            }
        }

        /// <summary>
        /// The builder starts with the title and no newline, so the version follows on the title's
        /// line as "&lt;title&gt;  &lt;Version&gt;： &lt;entry assembly version&gt;". The next line
        /// is "&lt;Date&gt;： &lt;now as yyyy/MM/dd HH:mm:ss&gt;". Both use a full-width colon.
        /// </summary>
        private void GenerateReportHeader()
        {
            StringBuilder sb = new StringBuilder(LanguageService.GetText("Booster_Diagnose_ReportTitle"));
            sb.AppendLine(string.Format("  {0}： {1}", LanguageService.GetText("Version"), Assembly.GetEntryAssembly().GetName().Version.ToString()));
            sb.AppendLine(string.Format("{0}： {1}", LanguageService.GetText("Date"), DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));
            Report = sb.ToString();
        }

        /// <summary>
        /// The byte count is measured before the footer is appended and uses Encoding.Default, so
        /// it excludes the footer. Example: a 100-character ASCII report gets "\r\n&lt;end text&gt;
        /// - 100 &lt;Bytes&gt;.".
        /// </summary>
        private void GenerateReportEnd()
        {
            //添加结尾
            Report += string.Format("\r\n{0} - {1} {2}.", LanguageService.GetText("Booster_Diagnose_ReportEnd"), Encoding.Default.GetBytes(Report).Length, LanguageService.GetText("Bytes"));
        }

        /// <summary>
        /// Picks one of four line shapes by which of LangCode and Value are empty. Both empty gives
        /// a blank line. Only LangCode gives the localized label alone. Only Value gives the raw
        /// value. Both give "&lt;label&gt; : &lt;value&gt;". Example: LangCode "X" with Value "1"
        /// looks up key "Booster_Diagnose_X" and appends "&lt;text&gt; : 1" plus a newline.
        /// </summary>
        private void GenerateBody(DiagnoseItem item)
        {
            if (string.IsNullOrEmpty(item.LangCode) && string.IsNullOrEmpty(item.Value))
            {
                Report += Environment.NewLine;
                return;
            }

            if (string.IsNullOrEmpty(item.Value))
            {
                Report += LanguageService.GetText("Booster_Diagnose_" + item.LangCode) + Environment.NewLine;
                return;
            }
            if (string.IsNullOrEmpty(item.LangCode))
            {
                Report += item.Value + Environment.NewLine;
                return;
            }

            Report += string.Format("{0} : {1}{2}", LanguageService.GetText("Booster_Diagnose_" + item.LangCode), item.Value, Environment.NewLine);
        }

        /// <summary>
        /// Mirrors the three subscriptions made in Init, so the next Init does not add a second
        /// subscription for each handler.
        /// </summary>
        private void Dispose1()
        {
            UnSubscribeDiagnoseMessageNoticedEvent();
            UnSubscribeDiagnoseProcessChangedEvent();
            UnSubscribeDiagnoseTaskStateEvent();
        }
        #endregion

        #region 展示诊断信息事件

        private void SubscribeDiagnoseMessageNoticedEvent()
        {
            EventService.GetEvent<DiagnoseMessageNoticedEvent>().Subscribe(OnDiagnoseMessageNoticed);
        }

        private void UnSubscribeDiagnoseMessageNoticedEvent()
        {
            EventService.GetEvent<DiagnoseMessageNoticedEvent>().Unsubscribe(OnDiagnoseMessageNoticed);
        }

        /// <summary>
        /// Subscribed with Prism's default thread option, so it runs on the publishing thread. The
        /// lock matters because Report += is a read, concat and write that a concurrent replay
        /// could otherwise overwrite.
        /// </summary>
        private void OnDiagnoseMessageNoticed(DiagnoseItem e)
        {
            lock (updateObj)
            {
                GenerateBody(e);
            }
        }
        #endregion

        #region 诊断报告生成进度事件

        private void SubscribeDiagnoseProcessChangedEvent()
        {
            EventService.GetEvent<DiagnoseProcessChangedEvent>().Subscribe(OnDiagnoseProcessChanged);
        }

        private void UnSubscribeDiagnoseProcessChangedEvent()
        {
            EventService.GetEvent<DiagnoseProcessChangedEvent>().Unsubscribe(OnDiagnoseProcessChanged);
        }

        /// <summary>
        /// Copies the published progress straight into Process.
        /// </summary>
        private void OnDiagnoseProcessChanged(double e)
        {
            Process = e;
        }
        #endregion

        #region 诊断状态变更事件
        private void SubscribeDiagnoseTaskStateChangedEvent()
        {
            EventService.GetEvent<DiagnoseTaskStateChangedEvent>().Subscribe(OnDiagnoseTaskState);
        }

        private void UnSubscribeDiagnoseTaskStateEvent()
        {
            EventService.GetEvent<DiagnoseTaskStateChangedEvent>().Unsubscribe(OnDiagnoseTaskState);
        }

        /// <summary>
        /// A Processing state writes a fresh header over the text Start cleared, and Completed
        /// appends the footer; other states leave the report alone. All four commands are then
        /// re-queried, since each CanExecute reads DiagnoseState.
        /// </summary>
        private void OnDiagnoseTaskState(TaskStates e)
        {
            DiagnoseState = e;
            if (e == TaskStates.Processing)
            {
                GenerateReportHeader();
            }
            else if (e == TaskStates.Completed)
            {
                GenerateReportEnd();
            }

            RaiseCopyCanExecuteChanged();
            RaiseExportCanExecuteChanged();
            RaiseStartCanExecuteChanged();
            RaiseStopCanExecuteChanged();
        }

        #endregion
    }
}
