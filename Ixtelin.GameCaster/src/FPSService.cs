/*
 * Holds the control logic for the capture engine behind a singleton. The host supplies its
 * services through InitInterface. InitModule then loads settings into FPSConfigManager, starts
 * InGameProxy and the overlay pipe, and initializes XSplitGameCasterEx, subscribing to its events.
 * Overlay commands arriving through FPSManagerWrapper go through HandleCommandAsync to the
 * composed IHandler exports. Recording, streaming and screenshots read FPSConfigManager.AllConfig,
 * drive the engine, time each session with a stopwatch and report to the detect module when one is
 * set. Many methods dereference AllConfig directly, so they need a loaded config.
 */
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Common.Windows;
using Ixtelin.GameCaster.Handler;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;
using Ixtelin.GameCaster.StreamingWrappers;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Common
{
    /// <summary>
    /// The engine hub. It holds the services the host hands in (InitInterface), loads the settings and
    /// starts the engine, the overlay link and the config watcher (InitModule), dispatches each overlay
    /// command to the IHandler export whose Command matches, and runs recording, streaming, devices
    /// and the console viewer over XSplitGameCasterEx, FPSConfigManager, InGameProxy and StreamManager.
    /// </summary>
    public class FPSService : SingletonBase<FPSService>
    {
        #region Params

        /// <summary>
        /// Host services. Any of them may be null, and the methods that use them check first; the
        /// logger falls back to Trace.
        /// </summary>
        private IConfigManager _configManager;
        private IActivationInfoService _activationInfoService;
        private ISystemManager _systemManager;
        private IGamecasterLogger _logger;
        private IGamesManagerService _gamesManagerService;
        private IShareService _shareService;
        private IGameCasterDetectModule _gameCasterDetectModule;

        /// <summary>
        /// Built once by ComposeParts and disposed in CleanupAsync. While it is null, the two
        /// export lists below are not filled.
        /// </summary>
        private CompositionContainer _container;
        /// <summary>
        /// Filled by GetEncoderListAsync and reused by GetCacheEncoderListAsync, so the engine is
        /// not asked for encoders on every start.
        /// </summary>
        private List<Encoder> cacheEncoderList;
        /// <summary>
        /// Kept from the start of a session so that the stop report names the same game.
        /// </summary>
        private XsplitGame recordingGame;
        private XsplitGame streamingGame;
        /// <summary>
        /// EnableHotkey clears this to pause the engine hotkeys without touching the gamecast
        /// setting.
        /// </summary>
        private bool isHotkeyEnable = true;

        [ImportMany(typeof(IHandler))]
        private IEnumerable<IHandler> handlers = null;

        [ImportMany(typeof(IStreamingWrapper))]
        private IEnumerable<IStreamingWrapper> streamingWrappers = null;

        public const string ConsoleViewerFileName = "Ixtelin.GameCaster.GamecasterViewer.exe";

        /// <summary>
        /// Configuration handed to the services framework.
        /// </summary>
        public string XConfiguration { get; set; }

        /// <summary>
        /// Restarted when a session starts and stopped when it stops, or when an engine event shows
        /// it has ended. Elapsed is then the duration sent to the detect module.
        /// </summary>
        public Stopwatch StreamingStopwatch { get; } = new Stopwatch();

        public Stopwatch RecordingStopwatch { get; } = new Stopwatch();

        /// <summary>
        /// Set only after a successful start. StopStreamingAsync uses it to pick the platform
        /// wrapper.
        /// </summary>
        public StreamingAccount CurrentStreamingAccount { get; private set; }

        public GameTitleInfo LastGameTitleInfo { get; private set; }

        #endregion

        #region Initialization

        public void InitInterface(IConfigManager iconfigManager, IActivationInfoService activationInfoService, ISystemManager systemManager,
            StreamAuthorization[] streamAuthorizations, IGamecasterLogger logger, IGamesManagerService gamesManagerService,
            IShareService shareService, IGameCasterDetectModule gameCasterDetectModule, ILanguage ilanguage)
        {
            _configManager = iconfigManager;
            _activationInfoService = activationInfoService;
            _systemManager = systemManager;
            _logger = logger;
            _gamesManagerService = gamesManagerService;
            _shareService = shareService;
            _gameCasterDetectModule = gameCasterDetectModule;
            // StreamManager gets the authorizations here, before any sign-in or stream start can
            // run.
            StreamManager.Instance.Initlize(streamAuthorizations);

            if (_activationInfoService != null)
            {
                _activationInfoService.OnProStatusChanged += (s, e) =>
                {
                    // The pro status can change before the settings are loaded, and in that case
                    // the VIP check is skipped.
                    if (FPSConfigManager.AllConfig != null)
                    {
                        FPSConfigManager.CheckVIP();
                    }
                };
            }
            if (_systemManager != null)
            {
                // When the system default speaker changes, the selected speaker, its volume and
                // its enable flag are sent to the engine again.
                _systemManager.DefaultSpeakerDeviceChanged += async (s, e) => await ApplySpeakerAsync();
                _systemManager.DeviceEventChanged += async (s, e) =>
                {
                    // The device lists are refreshed before DeviceChanged fires, so listeners read
                    // the new lists.
                    await RefreshDevicesAsync();
                    DeviceChanged?.Invoke(this, EventArgs.Empty);
                };
            }
        }

        /// <summary>
        /// Composes the handler and wrapper exports of this assembly (only the exported types are read).
        /// </summary>
        internal void ComposeParts()
        {
            // Only the first call builds the container. Commands and wrapper lookups also call
            // this, so it must stay safe to repeat.
            if (_container != null)
            {
                return;
            }
            Type[] types;
            try
            {
                types = typeof(FPSService).Assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                // Where the WPF assemblies are missing, the types that use them don't load.
                types = ex.Types.Where(m => m != null).ToArray();
            }
            // Only types marked directly with Export become parts, since inherited attributes are
            // not counted (inherit is false).
            var parts = types.Where(m => m.IsDefined(typeof(ExportAttribute), false));
            _container = new CompositionContainer(new TypeCatalog(parts));
            // Fills the two ImportMany fields of this instance.
            _container.ComposeParts(this);
        }

        public async Task InitModule()
        {
            ComposeParts();
            // Stays null when there is no config manager or loading throws, and InitlizeConfig
            // then receives null.
            AllConfig config = null;
            if (_configManager != null)
            {
                try
                {
                    FPSConfigManager.DefaultBRBPath = await _configManager.GetDefaultBRB();
                    FPSConfigManager.DefaultWatermarkPath = await _configManager.GetDefaultLogo();
                    config = await _configManager.LoadConfigAsync();
                }
                catch (Exception ex)
                {
                    PrintLog($"InitModule LoadConfig Ex:{ex}", true);
                }
            }
            FPSConfigManager.InitlizeConfig(config);
            // Unsubscribing first keeps a repeated InitModule from adding a second handler. The
            // engine events below follow the same pattern.
            FPSConfigManager.InGameSaveConfig -= FPSConfigManager_InGameSaveConfig;
            FPSConfigManager.InGameSaveConfig += FPSConfigManager_InGameSaveConfig;
            InGameProxy.Instance.Start();

            // Set before Start, so commands from the first overlay to connect are not dropped.
            FPSManagerWrapper.CommandReceived = async (pid, command, json) => await HandleCommandAsync(pid, command, json);
            FPSManagerWrapper.Start();

            // Engine failures are logged, not thrown, so the pipe and proxy keep running. The
            // device refresh is skipped in that case.
            try
            {
                await XSplitGameCasterEx.Instance.InitlizeAsync(_logger);
                XSplitGameCasterEx.Instance.StreamEvent -= XSplitGameCasterEx_StreamEvent;
                XSplitGameCasterEx.Instance.StreamEvent += XSplitGameCasterEx_StreamEvent;
                XSplitGameCasterEx.Instance.RecordingStart -= XSplitGameCasterEx_RecordingStart;
                XSplitGameCasterEx.Instance.RecordingStart += XSplitGameCasterEx_RecordingStart;
                await RefreshDevicesAsync();
            }
            catch (Exception ex)
            {
                PrintLog($"InitModule engine Ex:{ex}", true);
            }
        }

        /// <summary>
        /// The file a recording goes to is known: its thumbnail (the current frame) is saved beside
        /// it under the same name with .png, where the media list looks for it.
        /// </summary>
        private void XSplitGameCasterEx_RecordingStart(object sender, string filePath)
        {
            // For example, clip.mp4 gives clip.png.
            XSplitGameCasterEx.Instance.CaptureVideoImage(Path.ChangeExtension(filePath, "png"), ImageType.PNG);
        }

        /// <summary>
        /// async void: whoever raises the event does not wait for the save, and a failure in it is
        /// not caught here.
        /// </summary>
        private async void FPSConfigManager_InGameSaveConfig(object sender, string json)
        {
            await SaveConfig(FPSConfigManager.AllConfig);
        }

        public event EventHandler<RecordingStatus> RecordingStatusChanged;

        public event EventHandler<StreamingStatus> StreamingStatusChanged;

        /// <summary>
        /// The game that came to the front (its window name), whether a game has the focus, and the
        /// device lists after a device came or went.
        /// </summary>
        public event EventHandler<string> GameChanged;

        public event EventHandler<bool> GameFocusChanged;

        public event EventHandler DeviceChanged;

        /// <summary>
        /// The last recording state seen, so RecordingStatusChanged fires only on a change and not
        /// on every engine event.
        /// </summary>
        private bool wasRecording;

        /// <summary>
        /// Engine events: the recording state as it changes, and the stream's steps.
        /// </summary>
        private void XSplitGameCasterEx_StreamEvent(object sender, Ixtelin.GameCaster.Models.Native.StreamEventArgs e)
        {
            var engine = XSplitGameCasterEx.Instance;
            // The stopwatches stop on any event showing the session is over, including stops that
            // did not go through StopRecordingAsync or StopStreamingAsync.
            if (!engine.IsStreaming && StreamingStopwatch.IsRunning)
            {
                StreamingStopwatch.Stop();
            }
            if (!engine.IsRecording && RecordingStopwatch.IsRunning)
            {
                RecordingStopwatch.Stop();
            }
            if (engine.IsRecording != wasRecording)
            {
                wasRecording = engine.IsRecording;
                RecordingStatusChanged?.Invoke(this, wasRecording ? RecordingStatus.Started : RecordingStatus.Stopped);
            }
            StreamingStatus? status = null;
            switch (e.EventType)
            {
                case StreamingEventType.strmstarting: status = StreamingStatus.Connecting; break;
                case StreamingEventType.strmconnected: status = StreamingStatus.Connected; break;
                case StreamingEventType.strmpublished: status = StreamingStatus.Publishing; break;
                case StreamingEventType.strmstarted: status = StreamingStatus.Live; break;
                case StreamingEventType.strmfailed:
                // A failure or stop counts as Complete only once the engine says it is no longer
                // streaming. Otherwise, and for event types not listed, no status is raised.
                case StreamingEventType.recstrmstopped: status = engine.IsStreaming ? (StreamingStatus?)null : StreamingStatus.Complete; break;
            }
            if (status != null)
            {
                StreamingStatusChanged?.Invoke(this, status.Value);
            }
        }

        public async Task<bool> EnableGamecastAsync(bool isEnable, bool isInGame)
        {
            try
            {
                // Written first, so ApplyHotkey below reads the new value.
                FPSConfigManager.AllConfig.CommonConfig.IsEnableGamecast = isEnable;
                var engine = XSplitGameCasterEx.Instance;
                if (!isEnable)
                {
                    await StopRecordingAsync(TriggerType.Other);
                    await StopStreamingAsync(TriggerType.Other);
                    await engine.CloseWebcamInGame();
                }
                await engine.SetGamecasterProperty("custom\\gamecaster-enable", isEnable ? "1" : "0");
                await engine.SetGamecasterProperty("custom\\capture-enable", isEnable ? "1" : "0");
                // ApplyHotkey blocks on engine calls, so it runs on a pool thread.
                await Task.Run(ApplyHotkey);
                if (isEnable)
                {
                    await ApplyWatermarkAsync();
                    await ApplyBRBAsync();
                    await ApplySpeakerAsync();
                    await ApplyMicrophoneAsync();
                    await ApplyWebcamAsync();
                    await InGameProxy.Instance.SendAllConfigToIngame();
                }
                return true;
            }
            catch (Exception ex)
            {
                PrintLog($"EnableGamecastAsync Ex:{ex}", true);
                return false;
            }
        }

        public async Task CleanupAsync()
        {
            try
            {
                // Sessions stop before the links and the engine shut down. If a step throws, the
                // rest of this block is skipped, but the config and container cleanup below still
                // run.
                await StopRecordingAsync(TriggerType.Other);
                await StopStreamingAsync(TriggerType.Other);
                InGameProxy.Instance.Stop();
                FPSManagerWrapper.Stop();
                await XSplitGameCasterEx.Instance.Cleanup();
            }
            catch (Exception ex)
            {
                PrintLog($"CleanupAsync Ex:{ex}", true);
            }
            FPSConfigManager.Cleanup();
            _container?.Dispose();
            _container = null;
        }

        public async Task InitGameCatcher()
        {
            // Capture stays off while the config is not loaded.
            var enable = FPSConfigManager.AllConfig != null && FPSConfigManager.AllConfig.CommonConfig.IsEnableGamecast;
            await XSplitGameCasterEx.Instance.SetGamecasterProperty("custom\\capture-enable", enable ? "1" : "0");
        }

        #endregion

        #region Overlay commands

        /// <summary>
        /// Runs the handler whose Command is the given command and returns its answer. Null when no
        /// handler has that command or the handler has no answer.
        /// </summary>
        public async Task<HandleResult> HandleCommandAsync(int pid, string command, string json)
        {
            // Composes on first use, so this works even if called before InitModule.
            ComposeParts();
            // The match is exact and case-sensitive. If two handlers share a command, the first
            // one enumerated wins.
            var handler = handlers?.FirstOrDefault(m => m.Command == command);
            if (handler == null)
            {
                PrintLog($"No handler for {command}");
                return null;
            }
            try
            {
                return await handler.ExecuteAsync(pid, json);
            }
            catch (Exception ex)
            {
                PrintLog($"{command} Ex:{ex}", true);
                // A handler that throws gives a failed result rather than null, so the overlay
                // still gets an answer; FPSManagerWrapper writes back only non-null answers.
                return new HandleResult(false, null);
            }
        }

        #endregion

        #region Logging and settings

        public void PrintLog(string log, bool isImportant = false, [CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0)
        {
            // The line starts with the caller's file name, position and member in brackets, filled
            // in at the call site by the Caller attributes. Important logs then get " !", and the
            // text comes last.
            var line = $"[{Path.GetFileName(filePath)}:{lineNumber} {memberName}]{(isImportant ? " !" : "")} {log}";
            if (_logger != null)
            {
                _logger.PrintLog(line);
            }
            else
            {
                Trace.WriteLine(line);
            }
        }

        /// <summary>
        /// Saves one config section (or the whole config) through the host's config manager.
        /// </summary>
        public Task SaveConfig(object config)
        {
            if (_configManager == null || config == null)
            {
                // With no config manager or nothing to save, a completed task is returned, so
                // callers can always await.
                return Task.FromResult(0);
            }
            // The type's name tells the host which section this is; for example, a whole AllConfig
            // object is sent as "AllConfig".
            return _configManager.SaveConfigAsync(new ConfigCarrier() { Config = config, ConfigTypeName = config.GetType().Name });
        }

        public Task<ActivationData> GetActivationInfo()
        {
            if (_activationInfoService == null)
            {
                // Without the service an empty ActivationData is returned, not null.
                return Task.FromResult(new ActivationData());
            }
            return _activationInfoService.GetActivationInfo();
        }

        public async Task InGameOcuppyProFuncion(bool driverInstalled)
        {
            if (_activationInfoService != null)
            {
                await _activationInfoService.OcuppyProFuncion();
            }
        }

        public async void ShowUpgradeToPro()
        {
            if (_activationInfoService != null)
            {
                await _activationInfoService.ShowUpgradToPro();
            }
        }

        public string RemoveInvalidChars(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            // As the media list (GameCasterService) names the game's folder: each invalid character
            // becomes a space, "A:B" gives "A B".
            var invalid = Path.GetInvalidFileNameChars();
            // Trim removes spaces produced at either end, so ":A" gives "A".
            return new string(name.Select(m => invalid.Contains(m) ? ' ' : m).ToArray()).Trim();
        }

        public async Task<string> GetGameNameFromCortex(int pid)
        {
            if (_gamesManagerService == null)
            {
                // Null when there is no games manager service.
                return null;
            }
            return await _gamesManagerService.GetGameNameAsync(pid);
        }

        #endregion

        #region Devices

        private async Task RefreshDevicesAsync()
        {
            var engine = XSplitGameCasterEx.Instance;
            // Requires a loaded config. It runs from InitModule and on every device event.
            var device = FPSConfigManager.AllConfig.DeviceConfig;
            var speakers = await engine.GetSpeakerListAsync();
            // A null list from the engine keeps the previous list instead of clearing it.
            if (speakers != null)
            {
                device.Speakers = new ObservableCollectionEX<Speaker>(speakers);
            }
            var microphones = await engine.GetMicrophoneListAsync();
            if (microphones != null)
            {
                device.Microphones = new ObservableCollectionEX<Microphone>(microphones);
            }
            var cards = await engine.GetVideoCards();
            if (cards != null)
            {
                device.VideoCaptureCards = new ObservableCollectionEX<Webcam>(cards);
            }
            // Webcams are refreshed through GetWebcamsAsync, which stores them in WebcamConfig.
            await GetWebcamsAsync();
        }

        public async Task ApplySpeakerAsync()
        {
            var config = FPSConfigManager.AllConfig;
            var engine = XSplitGameCasterEx.Instance;
            var device = config.DeviceConfig;
            // An index outside the current list (for example, after the selected device was
            // removed) skips the device switch, but the volume and enable flag are still sent.
            if (device.Speakers != null && device.SelectedSpeakerIndex >= 0 && device.SelectedSpeakerIndex < device.Speakers.Count)
            {
                await engine.SetSpeakerAsync(device.Speakers[device.SelectedSpeakerIndex].Id);
            }
            await engine.SetSpeakerVolumeAsync(config.CommonConfig.SpeakerVolume);
            await engine.SetSpeakerEnableAsync(config.CommonConfig.RecordAudio);
        }

        public async Task ApplyMicrophoneAsync()
        {
            var config = FPSConfigManager.AllConfig;
            var engine = XSplitGameCasterEx.Instance;
            var device = config.DeviceConfig;
            // Same rule as for the speaker: the index must fall inside the current list.
            if (device.Microphones != null && device.SelectedMicrophoneIndex >= 0 && device.SelectedMicrophoneIndex < device.Microphones.Count)
            {
                await engine.SetMicrophoneAsync(device.Microphones[device.SelectedMicrophoneIndex].Id);
            }
            await engine.SetMicrophoneVolumeAsync(config.CommonConfig.MicVolume);
            await engine.SetMicrophoneEnableAsync(config.CommonConfig.RecordMic);
        }

        public Task RequestMicrophoneSpeakerStatus()
        {
            var engine = XSplitGameCasterEx.Instance;
            // Sent to every overlay as an AudioDeviceStatus notice, not as an answer to one
            // overlay.
            return FPSManagerWrapper.NotifyInGameAsync("AudioDeviceStatus", new { Microphone = engine.MicStatus, Speaker = engine.SpeakerStatus });
        }

        public async Task<List<Webcam>> GetWebcamsAsync()
        {
            var webcams = await XSplitGameCasterEx.Instance.GetWebcamsAsync();
            if (webcams != null)
            {
                var collection = new ObservableCollectionEX<Webcam>(webcams);
                var config = FPSConfigManager.AllConfig.WebcamConfig;
                if (config.Webcams != collection)
                {
                    config.Webcams = collection;
                }
            }
            return webcams;
        }

        public async Task<bool> ApplyWebcamAsync()
        {
            try
            {
                var config = FPSConfigManager.AllConfig.WebcamConfig;
                var engine = XSplitGameCasterEx.Instance;
                // Any of these closes the in-game webcam: it is off, there is no list, the None
                // entry is chosen, or the index is outside the list. False means nothing was
                // opened.
                if (!config.IsEnable || config.Webcams == null || config.IsNoneWebcam(config.SelectedWebcamIndex)
                    || config.SelectedWebcamIndex < 0 || config.SelectedWebcamIndex >= config.Webcams.Count)
                {
                    await engine.CloseWebcamInGame();
                    return false;
                }
                // The device and chroma key settings reach the engine before OpenWebcamAsyncEx, so
                // the webcam opens with them.
                await engine.SetWebcamAsync(config.Webcams[config.SelectedWebcamIndex].Key);
                await engine.SetWebcamChromakeyEnableAsync(config.IsChromakeyEnable);
                await engine.SetWebcamChromaThresholdAsync(config.ChromaThreshold);
                await engine.SetWebcamChromakeyPrimaryColorAsync(config.ChromakeyPrimaryColor);
                // Both write camera\chromakey-enable, so RealSense off must not undo the chroma key.
                if (config.IsRealsenseEnable)
                {
                    await engine.SetWebcamRealsensemodeAsync(true);
                }
                await engine.OpenWebcamAsyncEx();
                return true;
            }
            catch (Exception ex)
            {
                PrintLog($"ApplyWebcamAsync Ex:{ex}", true);
                return false;
            }
        }

        public Task<DeviceSizeData> OpenWebcamOutGameAsync(IntPtr handle)
        {
            // The window handle is passed as its decimal text.
            return XSplitGameCasterEx.Instance.OpenWebcamAsync(handle.ToString());
        }

        public Task CloseWebcamAsync()
        {
            return XSplitGameCasterEx.Instance.CloseWebcam();
        }

        public Task<bool> CheckWebcamRealSenseAvailable()
        {
            return XSplitGameCasterEx.Instance.GetWebcamRealSenseAvailable();
        }

        public bool CheckRealsenseRuntimeInstalled()
        {
            // True if the runtime folder exists under either program folder. An empty folder path
            // is skipped.
            foreach (var root in new[] { Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) })
            {
                if (!string.IsNullOrEmpty(root) && Directory.Exists(Path.Combine(root, "Intel", "RSSDK")))
                {
                    return true;
                }
            }
            return false;
        }

        public const string RealsenseRuntimeUrl = "https://www.intelrealsense.com/developers/";

        public const string RealsenseQAUrl = "https://www.intelrealsense.com/support/";

        public void InstallRealsenseRunTime()
        {
            OpenUrl(RealsenseRuntimeUrl);
        }

        public void NavigateRealsenseQAWeb()
        {
            OpenUrl(RealsenseQAUrl);
        }

        private void OpenUrl(string url)
        {
            try
            {
                // Failures are logged, not thrown.
                Process.Start(url);
            }
            catch (Exception ex)
            {
                PrintLog($"OpenUrl {url} Ex:{ex.Message}");
            }
        }

        /// <summary>
        /// Shows the desktop (minimizes all windows), so a page opened next is seen outside the game.
        /// </summary>
        public Task GotoDesktop()
        {
            // Runs on a pool thread and only logs failures, so the caller never sees an exception.
            return Task.Run(() =>
            {
                try
                {
                    Process.Start("explorer.exe", "shell:::{3080F90D-D7AD-11D9-BD98-0000947B0257}");
                }
                catch (Exception ex)
                {
                    PrintLog($"GotoDesktop Ex:{ex.Message}");
                }
            });
        }

        #endregion

        #region Overlay look and hotkeys

        private Task ApplyWatermarkAsync()
        {
            var common = FPSConfigManager.AllConfig.CommonConfig;
            // The watermark is hidden by sending an empty path, and the position is sent either
            // way.
            return XSplitGameCasterEx.Instance.SetWatermarkAsync(common.IsShowWatermark ? common.WaterMarkImagePath : string.Empty, common.WatermarkPosition);
        }

        public async Task ApplyBRBAsync()
        {
            var common = FPSConfigManager.AllConfig.CommonConfig;
            // The image is always set. It is hidden when the setting is off, and nothing here
            // shows it.
            await XSplitGameCasterEx.Instance.SetBRBAsync(common.BRBImagePath);
            if (!common.IsShowBRB)
            {
                await XSplitGameCasterEx.Instance.ShowHideBRB(false);
            }
        }

        public async void ShowHideBRBManual(bool isShow)
        {
            // Showing needs both the request and the BRB setting, so a manual show is ignored
            // while BRB is off. Hiding always goes through.
            await XSplitGameCasterEx.Instance.ShowHideBRB(isShow && FPSConfigManager.AllConfig.CommonConfig.IsShowBRB);
        }

        public void EnableHotkey(bool enable)
        {
            isHotkeyEnable = enable;
            // Blocks the caller until both hotkey properties are written.
            Task.Run(ApplyHotkey).Wait();
        }

        /// <summary>
        /// The engine's own hotkeys are on while the gamecast is on and hotkeys are not paused.
        /// </summary>
        public void ApplyHotkey()
        {
            var common = FPSConfigManager.AllConfig?.CommonConfig;
            // && binds tighter than ?:, so the whole conjunction picks the value; for example,
            // paused hotkeys give "0" even with the gamecast on.
            var enable = isHotkeyEnable && common != null && common.IsEnableGamecast ? "1" : "0";
            XSplitGameCasterEx.Instance.SetGamecasterProperty("hotkey\\overlay-enable", enable).Wait();
            XSplitGameCasterEx.Instance.SetGamecasterProperty("hotkey\\others-enable", enable).Wait();
        }

        internal async Task<GameCasterGlobalObject> SetGameActivateState(bool isActive, int pid)
        {
            // Raised for both gaining and losing focus. On loss there is nothing to send back.
            GameFocusChanged?.Invoke(this, isActive);
            if (!isActive)
            {
                return null;
            }
            var config = FPSConfigManager.AllConfig;
            var game = await XSplitGameCasterEx.Instance.GetXsplitGame(pid);
            if (game != null)
            {
                XSplitGameCasterEx.Instance.GeneralCustomId(game);
                string title;
                string gameName;
                // Uses the saved title and game name for this window name. When none are saved,
                // TryGetValue leaves null and the window name is used instead.
                config.StreamingTitles.TryGetValue(game.wndname, out title);
                config.StreamingGames.TryGetValue(game.wndname, out gameName);
                LastGameTitleInfo = new GameTitleInfo() { SourceGameName = game.wndname, GameName = gameName ?? game.wndname, Status = title ?? game.wndname };
                // Raised only when the engine knows the game. Otherwise LastGameTitleInfo keeps
                // the previous value.
                GameChanged?.Invoke(this, game.wndname);
            }
            // IsInGameEnable needs both the gamecast and the overlay to be on.
            return new GameCasterGlobalObject()
            {
                IsInGameEnable = config.CommonConfig.IsEnableGamecast && config.CommonConfig.IsShowOverlay,
                IsBRBMode = config.CommonConfig.IsShowBRB,
                GameTitleInfo = LastGameTitleInfo,
                FPSConfig = config.FPSConfig,
                WatermarkPosition = config.CommonConfig.WatermarkPosition,
                ActivationData = await GetActivationInfo(),
                CustomSetting = config.CommonConfig.CustomSetting,
            };
        }

        public void RIGInitlized()
        {
            PrintLog("RIG initialized");
        }

        #endregion

        #region Encoders

        public Encoder EncoderToEnum(string encoderName)
        {
            Encoder encoder;
            // Case-insensitive. An empty or unknown name gives the enum's default value.
            if (!string.IsNullOrEmpty(encoderName) && Enum.TryParse(encoderName, true, out encoder))
            {
                return encoder;
            }
            return default(Encoder);
        }

        public async Task<List<Encoder>> GetEncoderListAsync()
        {
            var names = await XSplitGameCasterEx.Instance.GetEncoderListAsync();
            if (names == null)
            {
                return null;
            }
            var result = new List<Encoder>();
            foreach (var name in names)
            {
                Encoder encoder;
                // Unknown names are dropped and duplicates kept once; two names parsing to the
                // same value give one entry.
                if (Enum.TryParse(name, true, out encoder) && !result.Contains(encoder))
                {
                    result.Add(encoder);
                }
            }
            // Replaced on every query that returns a list. A null answer leaves the old cache.
            cacheEncoderList = result;
            return result;
        }

        public async Task<List<Encoder>> GetCacheEncoderListAsync()
        {
            // The engine is queried only while nothing is cached. A failed query yields an empty
            // list, so callers can test Count.
            return cacheEncoderList ?? await GetEncoderListAsync() ?? new List<Encoder>();
        }

        #endregion

        #region Recording

        public async Task<StartRecordingResult> StartRecordingAsync(XsplitGame xsplitGame, TriggerType triggerType)
        {
            var engine = XSplitGameCasterEx.Instance;
            // Also refused while a start is in progress, so two quick requests don't start twice.
            if (engine.IsRecording || engine.IsStartingRecording)
            {
                return StartRecordingResult.Recording;
            }
            var encoders = await GetCacheEncoderListAsync();
            if (encoders.Count == 0)
            {
                return StartRecordingResult.NoEncoder;
            }
            var config = FPSConfigManager.AllConfig;
            var video = config.VideoCaptureConfig;
            // Automatic mode hands the available encoders to the engine; otherwise the three
            // manual settings are sent. The chosen encoder is sent in both cases.
            if (video.UseAutomaticSetting)
            {
                await engine.SetRecordingAutomodeConfig(encoders);
                await engine.SetRecordingAutoModeAsync();
            }
            else
            {
                await engine.SetRecordingResolutionAsync(video.VideoResolution);
                await engine.SetRecordingQualityAsync(video.Quality);
                await engine.SetRecordingFPSAsync(video.FPS);
            }
            await engine.SetRecordingEncoder(video.Encoder);
            // Session state changes only after the engine accepts the start.
            if (!await engine.StartRecordingAsync(xsplitGame, config.CommonConfig.VideoSaveDir))
            {
                return StartRecordingResult.Failure;
            }
            recordingGame = xsplitGame;
            RecordingStopwatch.Restart();
            if (_gameCasterDetectModule != null)
            {
                await _gameCasterDetectModule.StartRecordingAsync(xsplitGame.wndname, null, false, triggerType);
            }
            return StartRecordingResult.Success;
        }

        public async Task<bool> StopRecordingAsync(TriggerType triggerType)
        {
            var engine = XSplitGameCasterEx.Instance;
            // False when nothing is recording, so cleanup paths can call this without checking.
            if (!engine.IsRecording)
            {
                return false;
            }
            await engine.StopRecordingAsync();
            // Stopped before reporting, so Elapsed is the final duration.
            RecordingStopwatch.Stop();
            if (_gameCasterDetectModule != null)
            {
                // recordingGame is null for a recording not started through StartRecordingAsync,
                // and then no name is reported.
                await _gameCasterDetectModule.StopRecordingAsync(recordingGame?.wndname, RecordingStopwatch.Elapsed, triggerType);
            }
            return true;
        }

        #endregion

        #region Screenshots

        /// <summary>
        /// Saves a screenshot of the game into the screenshot folder, one folder per game, in the
        /// image type of the config, and tells the detect module when it is taken.
        /// </summary>
        public async Task<CaptureResult> CaptureImageAsync(XsplitGame xsplitGame, TriggerType triggerType)
        {
            var gameName = RemoveInvalidChars(xsplitGame?.wndname);
            // A null game, or a name made only of invalid characters, leaves nothing to name the
            // folder, so the capture fails early.
            if (string.IsNullOrEmpty(gameName))
            {
                return CaptureResult.Failure;
            }
            var config = FPSConfigManager.AllConfig;
            var imageType = config.ScreenshotConfig.ImageType;
            // JPEG is saved as .jpg. Every other type uses its lowercased enum name, so PNG gives
            // .png.
            var extension = imageType == ImageType.JPEG ? "jpg" : imageType.ToString().ToLowerInvariant();
            // One folder per game under the screenshot folder. The local time down to the
            // millisecond goes into the file name, so two shots in one second get different names.
            var savePath = Path.Combine(config.CommonConfig.ScreenShotSaveDir, gameName, $"{gameName}_{DateTime.Now:yyyyMMdd_HHmmss_fff}.{extension}");
            var result = await XSplitGameCasterEx.Instance.CaptureImageAsync(savePath, xsplitGame, imageType);
            if (result == CaptureResult.Success && _gameCasterDetectModule != null)
            {
                await _gameCasterDetectModule.CaptureImageAsync(xsplitGame.wndname, triggerType);
            }
            return result;
        }

        #endregion

        #region Streaming

        public IStreamingWrapper GetStreamingWrapper(StreamingPlatform platform)
        {
            ComposeParts();
            // The first wrapper whose Plaform matches, or null if none matches or nothing was
            // composed.
            return streamingWrappers?.FirstOrDefault(m => m.Plaform == platform);
        }

        public IStreamingWrapper GetSelectedAccountStreamingWrapper()
        {
            var account = FPSConfigManager.GetSelectedStreamingAccount();
            return account == null ? null : GetStreamingWrapper(account.Platform);
        }

        public async Task<bool> LoginStreamingPlatformAsync(StreamingPlatform platform, bool isInGame = true)
        {
            var result = await StreamManager.Instance.Authorize(platform, isInGame);
            // A null result, or one without account data, is a failed sign-in, and nothing is
            // saved.
            if (result == null || result.Result == null)
            {
                return false;
            }
            FPSConfigManager.ModifyStreamingAccount(result.Result.AccoutName, platform, result.Result);
            return true;
        }

        public async Task DeleteCurrentStreamingAccountAsync()
        {
            // The cached authorization is dropped before the saved account is deleted.
            StreamManager.Instance.Deauthorize();
            await FPSConfigManager.DeleteCurrentStreamingAccount();
        }

        private async Task<StreamAuthorizationInfo> GetAuthorizationInfoAsync(StreamingAccount account)
        {
            // The cached authorization is tried first. Otherwise the saved account info is
            // validated, and on success the cache is read again; a cache still empty after that
            // also gives null.
            var info = StreamManager.Instance.GetCacheInfo(account.Platform);
            if (info != null)
            {
                return info;
            }
            var valid = await StreamManager.Instance.IsAccountValid(account.Platform, account.Info);
            return valid.Result ? StreamManager.Instance.GetCacheInfo(account.Platform) : null;
        }

        public async Task<StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, object parameter, TriggerType triggerType)
        {
            var engine = XSplitGameCasterEx.Instance;
            // Same guard as recording: a running or starting stream is not started again.
            if (engine.IsStreaming || engine.IsStreamingStarting)
            {
                return StartStreamingResult.Streaming;
            }
            var account = FPSConfigManager.GetSelectedStreamingAccount();
            var wrapper = account == null ? null : GetStreamingWrapper(account.Platform);
            // With no selected account, or no wrapper for its platform, the start ends here.
            if (wrapper == null)
            {
                return StartStreamingResult.Failure;
            }
            var info = await GetAuthorizationInfoAsync(account);
            if (info == null)
            {
                // A missing authorization is reported as TokenExpired.
                return StartStreamingResult.TokenExpired;
            }
            var encoders = await GetCacheEncoderListAsync();
            if (encoders.Count == 0)
            {
                return StartStreamingResult.NoEncoder;
            }
            var stream = FPSConfigManager.AllConfig.StreamingConfig;
            if (stream.UseAutomaticSetting)
            {
                await engine.SetStreamingAutoModeAsync();
            }
            else
            {
                await engine.SetStreamingResolutionAsync(stream.VideoResolution);
                await engine.SetStreamingQualityAsync(stream.StreamingQuality);
                await engine.SetStreamingFPS(stream.FPS);
            }
            // Every engine setting, including the delay below (IsDelay with Delay 15 sends 15000;
            // IsDelay off sends 0), is in place before the wrapper starts the stream.
            await engine.SetStreamingEncoder(stream.Encoder);
            // The delay is kept in seconds; the engine takes milliseconds.
            await engine.SetStreamingDelayAsync(stream.IsDelay ? stream.Delay * 1000 : 0);
            await engine.SetStreamingCopyToLocalAsync(stream.SaveCopyToLocal);

            var result = await wrapper.StartStreamingAsync(xsplitGame, info, parameter);
            if (result == StartStreamingResult.Success)
            {
                // The share link, account, game and timer are kept only on success.
                // StopStreamingAsync relies on CurrentStreamingAccount to find the wrapper.
                account.ShareLink = wrapper.ShareLink;
                CurrentStreamingAccount = account;
                streamingGame = xsplitGame;
                StreamingStopwatch.Restart();
                if (_gameCasterDetectModule != null)
                {
                    await _gameCasterDetectModule.StartStreamingAsync(xsplitGame.wndname, account.Platform.ToString(), null, false, triggerType);
                }
            }
            return result;
        }

        public async Task<bool> StopStreamingAsync(TriggerType triggerType, object parameter = null)
        {
            var engine = XSplitGameCasterEx.Instance;
            if (!engine.IsStreaming)
            {
                return false;
            }
            var wrapper = CurrentStreamingAccount == null ? null : GetStreamingWrapper(CurrentStreamingAccount.Platform);
            // The account's wrapper stops the stream when one is found; otherwise the engine is
            // stopped directly.
            var result = wrapper != null ? await wrapper.StopStreamingAsync() : await engine.StopStreamingAsync();
            StreamingStopwatch.Stop();
            if (_gameCasterDetectModule != null)
            {
                await _gameCasterDetectModule.StopStreamingAsync(streamingGame?.wndname, StreamingStopwatch.Elapsed, CurrentStreamingAccount?.Platform.ToString(), triggerType);
            }
            return result;
        }

        /// <summary>
        /// The stream went live: the streaming time counts from here.
        /// </summary>
        public void RaiseStreamingStart()
        {
            StreamingStopwatch.Restart();
        }

        public async Task SetStreamingTitle(string gameName, GameTitleInfo info)
        {
            if (info == null)
            {
                return;
            }
            var config = FPSConfigManager.AllConfig;
            // The title and game name are remembered under the window name only when one is given.
            // SetGameActivateState reads them back the next time that game gets focus.
            if (!string.IsNullOrEmpty(gameName))
            {
                config.StreamingTitles[gameName] = info.Status;
                config.StreamingGames[gameName] = info.GameName;
            }
            LastGameTitleInfo = info;
            // The platform title changes only while streaming. Otherwise the info is just stored.
            if (XSplitGameCasterEx.Instance.IsStreaming)
            {
                var wrapper = GetSelectedAccountStreamingWrapper();
                if (wrapper != null)
                {
                    await wrapper.SetTitleAsync(info, StreamManager.Instance.GetSelectedAccountCacheInfo());
                }
            }
            // The whole config is saved on each call.
            await SaveConfig(config);
        }

        public Task NotifyCurrentGameTitleInfo()
        {
            // Goes to every overlay. The data is null until a game has had focus or a title has
            // been set.
            return FPSManagerWrapper.NotifyInGameAsync("GameTitleInfo", LastGameTitleInfo);
        }

        #endregion

        #region Sharing

        /// <summary>
        /// Shares the item's title and description on its platform through the host's share service,
        /// signing in first when needed. The second value is a sign-in address, when one is needed.
        /// </summary>
        internal async Task<Tuple<bool, Uri>> ShareMediaAsync(ShareMediaItem item)
        {
            if (_shareService == null || item == null)
            {
                return Tuple.Create(false, (Uri)null);
            }
            // Signs in only when not already signed in, and a failed sign-in returns false.
            if (!await _shareService.IsLogin(item.Platform) && !await _shareService.Login(item.Platform))
            {
                return Tuple.Create(false, (Uri)null);
            }
            var result = await _shareService.ShareText(item.Title, item.Descrption, item.Platform);
            return Tuple.Create(result, (Uri)null);
        }

        #endregion

        #region Console viewer

        /// <summary>
        /// Only the process that OpenConsoleViewer started, kept so that a second viewer is not
        /// started.
        /// </summary>
        private Process consoleViewer;

        public async Task OpenConsoleViewer(string inputType)
        {
            // A viewer that is still running is left alone; one that has exited is replaced.
            if (consoleViewer != null && !consoleViewer.HasExited)
            {
                return;
            }
            try
            {
                if (!string.IsNullOrEmpty(inputType))
                {
                    // The input type is selected on a pool thread before the viewer starts.
                    await Task.Run(() => XSplitGameCasterEx.Instance.SelectVideoCardInputType(inputType));
                }
                var current = Process.GetCurrentProcess();
                // Escaping turns the config JSON into one quoted argument that spaces and quotes
                // can't split.
                var configJson = Uri.EscapeDataString(JsonHelper.JsonSerialize(FPSConfigManager.AllConfig.ConsoleViewerConfig));
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConsoleViewerFileName);
                // The arguments, in order: this process's name, its main window handle as an
                // integer, and the config.
                consoleViewer = Process.Start(path, $"\"{current.ProcessName}\" {current.MainWindowHandle.ToInt32()} \"{configJson}\"");
            }
            catch (Exception ex)
            {
                PrintLog($"OpenConsoleViewer Ex:{ex}", true);
            }
        }

        public async Task CloseConsoleViewerAsync(bool closeWindow)
        {
            // Audio routing is reset first. The window is asked to close only when requested, and
            // then the pid and process are forgotten, so OpenConsoleViewer can start a new viewer.
            await XSplitGameCasterEx.Instance.SendAudioToStreamOnlyConsoleAsync(false);
            if (closeWindow)
            {
                await NotifyConsoleViewer("Close", null);
            }
            XSplitGameCasterEx.Instance.ConsoleViewPid = 0;
            consoleViewer = null;
        }

        public async Task SendAudioToStreamOnlyAsync(bool isEnable)
        {
            // Stored in the config before the engine call, so the next viewer start passes the
            // same setting.
            FPSConfigManager.AllConfig.ConsoleViewerConfig.SendAudioToStreamOnly = isEnable;
            await XSplitGameCasterEx.Instance.SendAudioToStreamOnlyConsoleAsync(isEnable);
        }

        public Task SetConsoleViewerLanguage()
        {
            return NotifyConsoleViewer("ChangeLanguage", FPSConfigManager.AllConfig.CommonConfig.LanguageType);
        }

        /// <summary>
        /// Sends a message to the console viewer's main window (WM_COPYDATA).
        /// </summary>
        public async Task NotifyConsoleViewer(string type, object data)
        {
            var pid = XSplitGameCasterEx.Instance.ConsoleViewPid;
            // Without a known viewer pid there is nothing to send. CloseConsoleViewerAsync sets it
            // to 0.
            if (pid <= 0)
            {
                return;
            }
            try
            {
                var hwnd = Process.GetProcessById(pid).MainWindowHandle;
                // A new Guid goes with each message. If the process has exited, GetProcessById
                // throws and the error is logged.
                await new WindowMessageHelper().SendMessageAsync(hwnd, type, data, Guid.NewGuid());
            }
            catch (Exception ex)
            {
                PrintLog($"NotifyConsoleViewer {type} Ex:{ex.Message}");
            }
        }

        #endregion
    }
}
