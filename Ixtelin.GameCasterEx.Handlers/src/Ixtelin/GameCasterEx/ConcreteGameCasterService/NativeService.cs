/*
 * Adapts the abstract GameCaster service contract onto the FPSService singleton and the static
 * FPSConfigManager configuration. Nearly every member forwards its arguments to the singleton, and
 * some members move the call onto the thread pool with Task.Run. The constructor re-raises the
 * singleton's streaming and recording status events with this instance as sender. A ServiceStatus
 * object owned by this instance has IsBusy set to true while gamecast enabling or module
 * initialization is being awaited.
 */
using System;
using System.Collections.Generic;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Reflection;
using System.Linq;

namespace Ixtelin.GameCasterEx.ConcreteGameCasterService
{
    internal class NativeService : AbstractGameCasterService
    {
        /// <summary>
        /// Created once in the constructor and exposed through Status, so callers watching IsBusy
        /// all see the same object.
        /// </summary>
        private ServiceStatus _status;

        public override event EventHandler<string> GameChanged;
        public override event EventHandler<StreamingStatus> StreamingStatusChanged;
        public override event EventHandler<RecordingStatus> RecordingStatusChanged;
        public override event EventHandler<bool> GameFocusChanged;

        protected void RaiseGameChanged(string gameName)
        {
            GameChanged?.Invoke(this, gameName);
        }

        protected void RaiseStreamingStatusChanged(StreamingStatus status)
        {
            StreamingStatusChanged?.Invoke(this, status);
        }

        protected void RaiseRecordingStatusChanged(RecordingStatus status)
        {
            RecordingStatusChanged?.Invoke(this, status);
        }

        /// <summary>
        /// Reads the singleton on each access, so both stopwatches are the singleton's own objects
        /// rather than copies held here.
        /// </summary>
        public override Stopwatch StreamingStopwatch => FPSService.Instance.StreamingStopwatch;

        public override Stopwatch RecordingStopwatch => FPSService.Instance.RecordingStopwatch;

        /// <summary>
        /// Nothing is cached here, so each read returns whatever AllConfig the manager holds at
        /// that moment.
        /// </summary>
        public override AllConfig Config => FPSConfigManager.AllConfig;

        public override ServiceStatus Status => _status;

        public NativeService()
        {
            _status = new ServiceStatus();
            // The lambdas drop the singleton's sender and pass only the status value on, so
            // subscribers of this class receive this instance as the sender.
            FPSService.Instance.RecordingStatusChanged += (s, e) => RaiseRecordingStatusChanged(e);
            FPSService.Instance.StreamingStatusChanged += (s, e) => RaiseStreamingStatusChanged(e);
        }

        public async override Task<bool> EnableGamecastAsync(bool isEnable)
        {
            // IsBusy is true only until the awaited call returns, so watchers see busy for the
            // whole enable or disable operation.
            Status.IsBusy = true;
            // The second argument is always false when called through this service.
            bool result = await FPSService.Instance.EnableGamecastAsync(isEnable, false);
            Status.IsBusy = false;
            return result;
        }

        public override Task<List<Encoder>> GetEncoderListAsync()
        {
            return FPSService.Instance.GetEncoderListAsync();
        }

        public override void InitInterface(IConfigManager iconfigManager, IActivationInfoService activationInfoService, ISystemManager systemManager, IGamesManagerService gamesManagerService, StreamAuthorization[] streamAuthorizations = null, IGamecasterLogger logger = null, IShareService shareService = null, IGameCasterDetectModule gameCasterDetectModule = null, ILanguage ilanguage = null)
        {
            // The parameter order differs from this method's signature: gamesManagerService moves
            // after streamAuthorizations and logger, so the arguments are matched by position
            // against the singleton's own signature.
            FPSService.Instance.InitInterface(iconfigManager, activationInfoService, systemManager, streamAuthorizations, logger, gamesManagerService, shareService, gameCasterDetectModule, ilanguage);
        }

        public override async Task InitModule()
        {
            Status.IsBusy = true;
            await FPSService.Instance.InitModule();
            Status.IsBusy = false;
        }

        public override Task OpenConsoleViewer(string inputType)
        {
            return FPSService.Instance.OpenConsoleViewer(inputType);
        }

        public override Task<DeviceSizeData> OpenWebcamOutGame(IntPtr handle)
        {
            return FPSService.Instance.OpenWebcamOutGameAsync(handle);
        }

        public override Task CloseWebcam()
        {
            return FPSService.Instance.CloseWebcamAsync();
        }

        public override Task Cleanup()
        {
            return FPSService.Instance.CleanupAsync();
        }
         
        /// <summary>
        /// Copies data onto source one property at a time: only public instance properties with a
        /// setter are read from data and written to source, so read-only and non-public members of
        /// source keep their values. The object returned is data, not source.
        /// </summary>
        private T InputData<T>(T source ,T data)
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(m => m.CanWrite);

            foreach(var pro in properties)
            {
                var temp_value = pro.GetValue(data);

                pro.SetValue(source, temp_value);
            }

            return data;
        }

        
        public override Task LoginStreamingPlatformAsync(StreamingPlatform plaform)
        {
            // The call is started on a thread-pool thread, and the flag passed alongside the
            // platform is always false.
            return Task.Run(() => FPSService.Instance.LoginStreamingPlatformAsync(plaform, false));
        }

        public override Task DeleteCurrentStreamingAccountAsync()
        {
            return FPSService.Instance.DeleteCurrentStreamingAccountAsync();
        }

        public override Task RestoreHotKey()
        {
            return Task.Run(() =>
            {
                // Works on the manager's current AllConfig instance, so the restored hotkeys show
                // through the Config property.
                AllConfig.RestoreHotkeyConfig(FPSConfigManager.AllConfig);
            });
        }

        public override Task InitGameCatcher()
        {
            return Task.Run(() => FPSService.Instance.InitGameCatcher());
        }

        public override Task StopStream()
        {
            // TriggerType.System marks the stop as raised by the system, and the second argument
            // is always null.
            return FPSService.Instance.StopStreamingAsync(TriggerType.System, null);
        }

        public override Task StopRecord()
        {
            return FPSService.Instance.StopRecordingAsync(TriggerType.System);
        }
        
        public override Task<bool> CheckWebcamRealSenseAvailable()
        {
            return FPSService.Instance.CheckWebcamRealSenseAvailable();
        }

        public override Task InstallRealsenseRunTime()
        {
            return Task.Run(() => FPSService.Instance.InstallRealsenseRunTime());
        }

        public override Task NavigateRealsenseQAWeb()
        {
            return Task.Run(() => FPSService.Instance.NavigateRealsenseQAWeb());
        }

        public override Task<bool> CheckRealsenseRuntimeInstalled()
        {
            return Task.Run(() => FPSService.Instance.CheckRealsenseRuntimeInstalled());
        }

        public override Task SetLanguageTypeAsync(LanguageType type)
        {
            // The language is written to the shared configuration synchronously before the console
            // viewer call starts, so the returned task tracks only that second step.
            FPSConfigManager.AllConfig.CommonConfig.LanguageType = type;
            return FPSService.Instance.SetConsoleViewerLanguage();
        }
    }
}
