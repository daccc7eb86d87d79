/*
 * Shows a set of machine details and offers a command that navigates to the diagnose page. Each
 * time the page is navigated to, eight display strings are refilled from PCInfoHelper on a
 * background task, with IsLoading raised around the reads. Until then each string shows "-". The
 * diagnose command's busy flag only spans the navigation call.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Win32;
using MelraZo.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.Modules.Booster.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MyRigViewModel : PageBase
    {
        [ImportingConstructor]
        public MyRigViewModel()
        {

        }

        #region 设备信息
        public const string UserNamePropertyName = "UserName";
        /// <summary>
        /// "-" is the placeholder shown until InitInfo replaces it, the same for all eight detail
        /// strings.
        /// </summary>
        private string _username = "-";

        public string UserName
        {
            get
            {
                return _username;
            }
            set
            {
                if (_username == value)
                {
                    return;
                }

                _username = value;
                OnPropertyChanged(UserNamePropertyName);
            }
        }

        public const string PCModelPropertyName = "PCModel";
        private string _pcModel = "-";

        public string PCModel
        {
            get
            {
                return _pcModel;
            }
            set
            {
                if (_pcModel == value)
                {
                    return;
                }

                _pcModel = value;
                OnPropertyChanged(PCModelPropertyName);
            }
        }

        public const string GpuInfoPropertyName = "GpuInfo";
        private string _gpuInfo = "-";

        public string GpuInfo
        {
            get
            {
                return _gpuInfo;
            }
            set
            {
                if (_gpuInfo == value)
                {
                    return;
                }

                _gpuInfo = value;
                OnPropertyChanged(GpuInfoPropertyName);
            }
        }

        public const string CpuInfoPropertyName = "CpuInfo";
        private string _cpuInfo = "-";

        public string CpuInfo
        {
            get
            {
                return _cpuInfo;
            }
            set
            {
                if (_cpuInfo == value)
                {
                    return;
                }

                _cpuInfo = value;
                OnPropertyChanged(CpuInfoPropertyName);
            }
        }

        public const string MemoryPropertyName = "Memory";
        private string _memory = "-";

        public string Memory
        {
            get
            {
                return _memory;
            }
            set
            {
                if (_memory == value)
                {
                    return;
                }

                _memory = value;
                OnPropertyChanged(MemoryPropertyName);
            }
        }

        public const string ResolutionPropertyName = "Resolution";
        private string _resolution = "-";

        public string Resolution
        {
            get
            {
                return _resolution;
            }
            set
            {
                if (_resolution == value)
                {
                    return;
                }

                _resolution = value;
                OnPropertyChanged(ResolutionPropertyName);
            }
        }

        public const string VersionPropertyName = "Version";
        private string _version = "-";

        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                if (_version == value)
                {
                    return;
                }

                _version = value;
                OnPropertyChanged(VersionPropertyName);
            }
        }

        public const string SystemInfoPropertyName = "SystemInfo";
        private string _systemInfo = "-";

        public string SystemInfo
        {
            get
            {
                return _systemInfo;
            }
            set
            {
                if (_systemInfo == value)
                {
                    return;
                }

                _systemInfo = value;
                OnPropertyChanged(SystemInfoPropertyName);
            }
        }

        public const string IsLoadingPropertyName = "IsLoading";
        private bool _isLoading;

        /// <summary>
        /// True while the background fill in InitInfo is running. If a helper throws, the later
        /// reset is never reached, and IsLoading stays true.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                if (_isLoading == value)
                {
                    return;
                }

                _isLoading = value;
                OnPropertyChanged(IsLoadingPropertyName);
            }
        }
        #endregion

        #region 生成诊断报告

        public const string IsDuringDiagnosePropertyName = "IsDuringDiagnose";
        private bool _isDuringDiagnose;

        /// <summary>
        /// Read-only for bindings; changed only by SetIsDuringDiagnose, which also refreshes the
        /// command.
        /// </summary>
        public bool IsDuringDiagnose
        {
            get
            {
                return _isDuringDiagnose;
            }
        }

        /// <summary>
        /// Created lazily on first read of DiagnoseCommand, hence the null check in
        /// RaiseDiagnoseCanExecuteChanged.
        /// </summary>
        private DelegateCommand _diagnoseCommand;

        public ICommand DiagnoseCommand
        {
            get
            {
                return this._diagnoseCommand ??
                       (this._diagnoseCommand = new DelegateCommand(Diagnose, CanDiagnose));
            }
        }

        /// <summary>
        /// Navigates to the "Booster_GenerateDiagnose" target. The busy flag is held only for the
        /// duration of the Navigate call and cleared in finally, so the command is re-enabled even
        /// if navigation throws; the exception is logged.
        /// </summary>
        private void Diagnose()
        {
            try
            {
                SetIsDuringDiagnose(true);

                NavigationService.Navigate(@"Booster_GenerateDiagnose");

            }
            catch (Exception e)
            {
                LogService.Error("Diagnose failed:" + e.Message + e.StackTrace);
            }
            finally
            {
                SetIsDuringDiagnose(false);
            }
        }

        /// <summary>
        /// Depends only on the busy flag, not on any diagnosis state.
        /// </summary>
        private bool CanDiagnose()
        {
            return !_isDuringDiagnose;
        }

        private void SetIsDuringDiagnose(bool isDuring)
        {
            this._isDuringDiagnose = isDuring;
            RaiseDiagnoseCanExecuteChanged();
            OnPropertyChanged(IsDuringDiagnosePropertyName);
        }

        private void RaiseDiagnoseCanExecuteChanged()
        {
            if (this._diagnoseCommand != null)
            {
                this._diagnoseCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion

        /// <summary>
        /// Calls InitInfo on every visit, so the details are re-read each time rather than cached.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            InitInfo();
        }

        /// <summary>
        /// The task is not awaited, so OnNavigatedTo returns at once and the setters run on a
        /// thread-pool thread. Each property updates as its helper returns, in the order listed. If
        /// one helper throws, the task faults silently, and the remaining properties keep their
        /// previous values.
        /// </summary>
        private void InitInfo()
        {
            Task.Run(() =>
            {
                // Set inside the task, so IsLoading can still read false briefly after navigation
                // until the task starts.
                IsLoading = true;
                UserName = PCInfoHelper.GetPCUserName();
                PCModel = PCInfoHelper.GetPCModelInfo();
                GpuInfo = PCInfoHelper.GetGPUInfo();
                CpuInfo = PCInfoHelper.GetCPUInfo();
                Memory = PCInfoHelper.GetMemoryInfo();
                Resolution = PCInfoHelper.GetMonitorResolution();
                Version = PCInfoHelper.GetDriverVersion();
                SystemInfo = PCInfoHelper.GetOSInfo();
                IsLoading = false;
            });
        }
    }
}
