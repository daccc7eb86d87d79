/*
 * Runs the capture engine in a separate host executable and bridges to it with window messages.
 * Outgoing commands go through SendToHostAsync, which first waits for the host to report its
 * window handle and then for a "Result" message carrying the same Guid. Incoming messages of any
 * other type go on the thread pool to the IHandler export named by that type, and its result is
 * sent back under the request's Guid. At startup InitInterface stores the services, InitModule
 * loads the config and launches the host, and the host's report
 * (ToClientInitializeRemoteGameCaster) completes the ready and initialized signals. Config syncs
 * both ways: host config is applied without being echoed back, while section PropertyChanged
 * events push client edits to the host.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Common.Windows;
using Ixtelin.GameCaster.Host;
using Ixtelin.GameCaster.Host.Handlers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Ixtelin.GameCasterEx.ConcreteGameCasterService
{
    /// <summary>
    /// Runs the engine in the host process (Ixtelin.GameCaster.Host.exe) and talks to it with
    /// WM_COPYDATA messages (WindowMessageHelper). Commands to the host wait for the host's "Result"
    /// message with the same Guid; requests from the host go to the IHandler export named by the
    /// message type, and its HandleResult goes back as "Result" with the request's Guid.
    /// </summary>
    internal class InterProcessService : AbstractGameCasterService
    {
        public const string HostFileName = "Ixtelin.GameCaster.Host.exe";
        public const string ResultType = "Result";

        /// <summary>
        /// Set by the constructor, so it refers to the most recently created instance.
        /// </summary>
        public static InterProcessService LastestInstance { get; private set; }

        private readonly WindowMessageHelper _msgHelper;
        private readonly CompositionContainer _container;
        /// <summary>
        /// Commands still waiting for their reply, matched to incoming Result messages by Guid.
        /// </summary>
        private readonly PendingReplies _pending = new PendingReplies();
        /// <summary>
        /// True once the host's handle is known, false when startup failed or timed out.
        /// SendToHostAsync awaits it, so early commands wait for the host instead of going to a
        /// zero handle.
        /// </summary>
        private TaskCompletionSource<bool> _hostReady = new TaskCompletionSource<bool>();
        /// <summary>
        /// Completed once the init command and config fetch are done (even after an error);
        /// InitModule waits on it.
        /// </summary>
        private TaskCompletionSource<bool> _hostInitialized = new TaskCompletionSource<bool>();
        /// <summary>
        /// Zero until the host reports its window handle.
        /// </summary>
        private IntPtr _hostHandle = IntPtr.Zero;
        private StreamAuthorization[] _streamAuthorizations;
        private IGamecasterLogger _logger;
        private readonly ServiceStatus _status = new ServiceStatus();
        private readonly Stopwatch _streamingStopwatch = new Stopwatch();
        private readonly Stopwatch _recordingStopwatch = new Stopwatch();
        private AllConfig _config;
        /// <summary>
        /// True while a config that came from the host is being applied, so the resulting property
        /// changes are not sent back to the host.
        /// </summary>
        private bool isApplyingHostConfig = false;

        public override event EventHandler<bool> GameFocusChanged;
        public override event EventHandler<string> GameChanged;
        public override event EventHandler<RecordingStatus> RecordingStatusChanged;
        public override event EventHandler<StreamingStatus> StreamingStatusChanged;

        public IConfigManager ConfigManager { get; private set; }
        public IActivationInfoService ActivationInfoService { get; private set; }
        public IGameCasterDetectModule BigDataService { get; private set; }
        public IGamesManagerService GamesManagerService { get; private set; }
        public IShareService ShareService { get; private set; }
        public ILanguage LanguageService { get; private set; }

        public override Stopwatch StreamingStopwatch => _streamingStopwatch;
        public override Stopwatch RecordingStopwatch => _recordingStopwatch;
        public override AllConfig Config => _config;
        public override ServiceStatus Status => _status;

        public InterProcessService(WindowMessageHelper msgHelper)
        {
            _msgHelper = msgHelper;
            _msgHelper.MessageReceived += MsgHelper_MessageReceived;
            // Handlers are looked up in this assembly by contract name, so each IHandler export
            // must be named after the message type it serves.
            _container = new CompositionContainer(new AssemblyCatalog(typeof(InterProcessService).Assembly));
            LastestInstance = this;
        }

        #region Messages

        private void MsgHelper_MessageReceived(object sender, PipeData e)
        {
            // Messages without a type are dropped without any reply.
            if (e == null || string.IsNullOrEmpty(e.Type))
            {
                return;
            }
            // A Result answers one of our own commands; it completes the waiting sender and gets
            // no reply.
            if (e.Type == ResultType)
            {
                _pending.Complete(e.Guid, e.DataInfo);
                return;
            }
            // Handling runs on the thread pool so the message callback returns at once. A Result
            // is always sent back: null when no handler exists, and Failure when the handler
            // throws.
            Task.Run(async () =>
            {
                HandleResult result = null;
                try
                {
                    var handler = _container.GetExportedValueOrDefault<IHandler>(e.Type);
                    if (handler == null)
                    {
                        PrintLog($"No handler for {e.Type}");
                    }
                    else
                    {
                        result = await handler.HandleAsync(e.DataInfo);
                    }
                }
                catch (Exception ex)
                {
                    PrintLog($"{e.Type} Ex:{ex}");
                    result = new HandleResult(HandleResultType.Failure, null);
                }
                Guid guid;
                // An unparsable Guid leaves Guid.Empty, so the reply still goes out, under an
                // empty Guid.
                Guid.TryParse(e.Guid, out guid);
                await _msgHelper.SendMessageAsync(_hostHandle, ResultType, result, guid);
            });
        }

        /// <summary>
        /// Sends a command to the host and returns the Data of the host's HandleResult as JSON text
        /// (null when the host answered nothing or is not running).
        /// </summary>
        private async Task<string> SendToHostAsync(string type, object data = null)
        {
            // If the host never came up the command is not sent at all and null is returned.
            if (!await _hostReady.Task)
            {
                return null;
            }
            // SendAsync supplies the Guid the message carries and awaits the Result with that
            // Guid.
            return await _pending.SendAsync(type, guid => _msgHelper.SendMessageAsync(_hostHandle, type, data, guid), PrintLog, "host");
        }

        private async Task<T> SendToHostAsync<T>(string type, object data = null)
        {
            var json = await SendToHostAsync(type, data);
            // An empty reply gives default(T): false for bool, and null for lists and objects.
            return string.IsNullOrEmpty(json) ? default(T) : JsonHelper.JsonDeserialize<T>(json);
        }

        private void PrintLog(string log)
        {
            // Logs through the logger given to InitInterface when there is one, otherwise to
            // Trace.
            if (_logger != null)
            {
                _logger.PrintLog($"[InterProcessService] {log}");
            }
            else
            {
                Trace.WriteLine($"[InterProcessService] {log}");
            }
        }

        #endregion

        #region Requests from the host

        /// <summary>
        /// The host is up and gives its window handle: it gets the init command, and its config is
        /// applied to the client's config object.
        /// </summary>
        public async void ToClientInitializeRemoteGameCaster(int hostHandle)
        {
            _hostHandle = new IntPtr(hostHandle);
            // Ready must be set before the commands below, because SendToHostAsync awaits
            // _hostReady and would otherwise wait forever.
            _hostReady.TrySetResult(true);
            try
            {
                await SendToHostAsync(CommandDefines.CommandInitlizeGameCaster);
                var hostConfig = await SendToHostAsync<AllConfig>(CommandDefines.CommandGetConfig);
                if (hostConfig != null)
                {
                    // false means the host's config is applied locally without being sent back to
                    // the host.
                    await SetConfigAsync(hostConfig, false);
                }
            }
            catch (Exception ex)
            {
                PrintLog($"InitializeRemoteGameCaster Ex:{ex}");
            }
            // Always set, even after an exception, so InitModule stops waiting.
            _hostInitialized.TrySetResult(true);
        }

        private StreamAuthorization GetStreamAuthorization(StreamingPlatform platform)
        {
            // First authorization for the platform; null when none matches or InitInterface was
            // given none.
            return _streamAuthorizations?.FirstOrDefault(m => m.GetPlatform() == platform);
        }

        public async Task<object> ToClientStreamAuthorize(StreamAuthorizeParameter para)
        {
            // Null is returned when there is no parameter, no matching authorization, or Authorize
            // fails; otherwise the cached account info is returned.
            var authorization = para == null ? null : GetStreamAuthorization(para.Platform);
            if (authorization == null || !await authorization.Authorize(para.IsInGame))
            {
                return null;
            }
            return authorization.CacheInfo;
        }

        public async Task<object> ToClientStreamAccountIsValid(StreamAccountValidParameter para)
        {
            // Same lookup as above, validating the given account info instead of signing in.
            var authorization = para == null ? null : GetStreamAuthorization(para.Platform);
            if (authorization == null || !await authorization.IsValid(para.Info))
            {
                return null;
            }
            return authorization.CacheInfo;
        }

        public async Task ToClientStreamDeleteAccount(StreamingPlatform platform)
        {
            var authorization = GetStreamAuthorization(platform);
            if (authorization != null)
            {
                await authorization.Deauthorize();
            }
        }

        /// <summary>
        /// Applies a config (AllConfig, or one section in a ConfigCarrier) to the client's copy, and
        /// hands it to the host when sendToHost is true.
        /// </summary>
        public async Task SetConfigAsync(object config, bool sendToHost)
        {
            if (config == null)
            {
                return;
            }
            // Applying a config from the host suppresses the change echo; the finally block resets
            // the flag even when an error occurs.
            isApplyingHostConfig = !sendToHost;
            try
            {
                // A bare config is wrapped in a carrier named after its runtime type; passing an
                // AllConfig gives the name "AllConfig".
                var carrier = config as ConfigCarrier ?? new ConfigCarrier() { Config = config, ConfigTypeName = config.GetType().Name };
                // A full config replaces all sections. While _config is still null, whatever
                // arrives is turned into an AllConfig through a JSON round trip and becomes the
                // config object.
                if (carrier.ConfigTypeName == "AllConfig" || _config == null)
                {
                    var all = carrier.Config as AllConfig ?? JsonHelper.JsonDeserialize<AllConfig>(JsonHelper.JsonSerialize(carrier.Config));
                    if (_config == null)
                    {
                        _config = all;
                    }
                    else
                    {
                        // The same AllConfig instance is kept, and its section properties are set
                        // to the new ones.
                        InputData(_config, all);
                    }
                }
                else
                {
                    // The section is found by the AllConfig property whose name equals the
                    // carrier's type name, so each section type must be named like its property.
                    var section = typeof(AllConfig).GetProperty(carrier.ConfigTypeName);
                    if (section != null)
                    {
                        // A JSON round trip converts whatever object the carrier holds into the
                        // section's declared type.
                        var value = Newtonsoft.Json.JsonConvert.DeserializeObject(JsonHelper.JsonSerialize(carrier.Config), section.PropertyType);
                        // The values are copied into the existing section in place. Any
                        // PropertyChanged this raises is ignored while isApplyingHostConfig is
                        // set.
                        InputData(section.GetValue(_config), value, section.PropertyType);
                    }
                }
                // Re-hooked after every apply, since a full config may have replaced the section
                // objects.
                WatchConfig();
                if (sendToHost)
                {
                    await SendToHostAsync(CommandDefines.CommandSetConfig, carrier);
                }
            }
            finally
            {
                isApplyingHostConfig = false;
            }
        }

        private static void InputData<T>(T source, T data)
        {
            InputData(source, data, typeof(T));
        }

        private static void InputData(object source, object data, Type type)
        {
            if (source == null || data == null)
            {
                return;
            }
            // Only public, writable, non-indexed properties are copied, and the values themselves
            // are copied by reference.
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(m => m.CanWrite && m.GetIndexParameters().Length == 0))
            {
                property.SetValue(source, property.GetValue(data));
            }
        }

        /// <summary>
        /// The sections currently hooked, kept so they can be unhooked before re-hooking and
        /// handlers do not pile up.
        /// </summary>
        private readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();

        /// <summary>
        /// A change made on the client's config (by the UI) is handed to the host.
        /// </summary>
        private void WatchConfig()
        {
            foreach (var item in watched)
            {
                item.PropertyChanged -= Config_PropertyChanged;
            }
            watched.Clear();
            if (_config == null)
            {
                return;
            }
            // Every AllConfig property whose value implements INotifyPropertyChanged is watched.
            foreach (var section in typeof(AllConfig).GetProperties().Select(m => m.GetValue(_config)).OfType<INotifyPropertyChanged>())
            {
                section.PropertyChanged += Config_PropertyChanged;
                watched.Add(section);
            }
        }

        private async void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (isApplyingHostConfig)
            {
                return;
            }
            // Each change sends the whole section, named by its runtime type name, rather than the
            // single property.
            await SendToHostAsync(CommandDefines.CommandSetConfig, new ConfigCarrier() { Config = sender, ConfigTypeName = sender.GetType().Name });
        }

        public void RaiseGameChanged(string gameName)
        {
            GameChanged?.Invoke(this, gameName);
        }

        public void RaiseGameFocusChanged(bool focused)
        {
            GameFocusChanged?.Invoke(this, focused);
        }

        public void RaiseRecordingStatusChanged(RecordingStatus status)
        {
            // Any status other than Started stops the recording timer.
            if (status == RecordingStatus.Started)
            {
                _recordingStopwatch.Restart();
            }
            else
            {
                _recordingStopwatch.Stop();
            }
            RecordingStatusChanged?.Invoke(this, status);
        }

        public void RaiseStreamingStatusChanged(StreamingStatus status)
        {
            // Live restarts the timer only when it is not running, so repeated Live reports keep
            // the elapsed time; only Complete stops it.
            if (status == StreamingStatus.Live && !_streamingStopwatch.IsRunning)
            {
                _streamingStopwatch.Restart();
            }
            else if (status == StreamingStatus.Complete)
            {
                _streamingStopwatch.Stop();
            }
            StreamingStatusChanged?.Invoke(this, status);
        }

        #endregion

        #region AbstractGameCasterService

        public override void InitInterface(IConfigManager iconfigManager, IActivationInfoService activationInfoService, ISystemManager systemManager, IGamesManagerService gamesManagerService, StreamAuthorization[] streamAuthorizations = null, IGamecasterLogger logger = null, IShareService shareService = null, IGameCasterDetectModule gameCasterDetectModule = null, ILanguage ilanguage = null)
        {
            ConfigManager = iconfigManager;
            ActivationInfoService = activationInfoService;
            GamesManagerService = gamesManagerService;
            _streamAuthorizations = streamAuthorizations;
            _logger = logger;
            ShareService = shareService;
            BigDataService = gameCasterDetectModule;
            LanguageService = ilanguage;
            if (ActivationInfoService != null)
            {
                // Pro-status events reach the host as commands without data.
                ActivationInfoService.OnProStatusChanged += async (s, e) => await SendToHostAsync(CommandDefines.CommandRaiseOnProStatusChanged);
                ActivationInfoService.OnProFunctionOcuppy += async (s, e) => await SendToHostAsync(CommandDefines.CommandRaiseOnProFunctionOcuppy);
            }
        }

        /// <summary>
        /// Starts the host with this process's id and the window handle the messages come to, and
        /// waits until the host has reported in (HostAppInitlized) and its config is applied.
        /// </summary>
        public override async Task InitModule()
        {
            Status.IsBusy = true;
            try
            {
                if (ConfigManager != null)
                {
                    // The loaded config, or a default one when loading gives null, is applied
                    // locally before the host starts, so _config already exists.
                    await SetConfigAsync(await ConfigManager.LoadConfigAsync() ?? AllConfig.CreateDefaultConfig(), false);
                }
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HostFileName);
                // The handle of the window that receives the host's messages, or zero when there
                // is none.
                var handle = _msgHelper.HwndSource == null ? IntPtr.Zero : _msgHelper.HwndSource.Handle;
                // The host gets two space-separated arguments: this process's id and that window
                // handle.
                Process.Start(path, $"{Process.GetCurrentProcess().Id} {handle.ToInt32()}");
                // Waits up to 60 seconds. On timeout, ready is set to false so waiting and later
                // commands return null; this has no effect if the host has already reported its
                // handle.
                var started = await Task.WhenAny(_hostInitialized.Task, Task.Delay(TimeSpan.FromSeconds(60)));
                if (started != _hostInitialized.Task)
                {
                    PrintLog("Host did not start");
                    _hostReady.TrySetResult(false);
                }
            }
            catch (Exception ex)
            {
                PrintLog($"InitModule Ex:{ex}");
                _hostReady.TrySetResult(false);
            }
            finally
            {
                Status.IsBusy = false;
            }
        }

        public override async Task<bool> EnableGamecastAsync(bool isEnable)
        {
            Status.IsBusy = true;
            // A missing reply yields false.
            var result = await SendToHostAsync<bool>(CommandDefines.CommandIsEnableGameCaster, isEnable);
            Status.IsBusy = false;
            return result;
        }

        public override Task<List<Encoder>> GetEncoderListAsync()
        {
            return SendToHostAsync<List<Encoder>>(CommandDefines.CommandGetEncoders);
        }

        public override Task OpenConsoleViewer(string inputType)
        {
            return SendToHostAsync(CommandDefines.CommandOpenColsoleViewer, inputType);
        }

        public override Task<DeviceSizeData> OpenWebcamOutGame(IntPtr handle)
        {
            // The window handle is sent as a 64-bit number.
            return SendToHostAsync<DeviceSizeData>(CommandDefines.CommandOpenWebcam, handle.ToInt64());
        }

        public override Task CloseWebcam()
        {
            return SendToHostAsync(CommandDefines.CommandCloseWebcam);
        }

        public override Task RestoreHotKey()
        {
            return SendToHostAsync(CommandDefines.CommandRestoreHotKey);
        }

        public override async Task Cleanup()
        {
            // The host is told to clean up first; after unhooking and disposing the container,
            // incoming messages are no longer handled.
            await SendToHostAsync(CommandDefines.CommandCleanup);
            _msgHelper.MessageReceived -= MsgHelper_MessageReceived;
            _container.Dispose();
        }

        /// <summary>
        /// Signs in on the client (the platform's StreamAuthorization) and hands the account to the
        /// host.
        /// </summary>
        public override async Task LoginStreamingPlatformAsync(StreamingPlatform plaform)
        {
            var authorization = GetStreamAuthorization(plaform);
            // Nothing is sent to the host when there is no authorization, sign-in fails, or no
            // account info is cached.
            if (authorization == null || !await authorization.Authorize(false) || authorization.CacheInfo == null)
            {
                return;
            }
            await SendToHostAsync(CommandDefines.CommandModifyStreamingAccount, new ModifyStreamingAccountParameter()
            {
                Info = authorization.CacheInfo,
                Name = authorization.CacheInfo.AccoutName,
                Platform = plaform,
            });
        }

        public override Task DeleteCurrentStreamingAccountAsync()
        {
            return SendToHostAsync(CommandDefines.CommandDeleteCurrentStreamingAccount);
        }

        public override Task InitGameCatcher()
        {
            return SendToHostAsync(CommandDefines.CommandInitGameCatcher);
        }

        public override Task StopStream()
        {
            return SendToHostAsync(CommandDefines.CommandStopStream);
        }

        public override Task StopRecord()
        {
            return SendToHostAsync(CommandDefines.CommandStopRecord);
        }

        public override Task<bool> CheckWebcamRealSenseAvailable()
        {
            return SendToHostAsync<bool>(CommandDefines.CommandCheckWebcamRealSenseAvailable);
        }

        public override Task InstallRealsenseRunTime()
        {
            return SendToHostAsync(CommandDefines.CommandInstallRealsenseRunTime);
        }

        public override Task NavigateRealsenseQAWeb()
        {
            return SendToHostAsync(CommandDefines.CommandNavigateRealsenseQAWeb);
        }

        public override Task<bool> CheckRealsenseRuntimeInstalled()
        {
            return SendToHostAsync<bool>(CommandDefines.CommandCheckRealsenseRuntimeInstalled);
        }

        public override Task SetLanguageTypeAsync(LanguageType type)
        {
            return SendToHostAsync(CommandDefines.CommandSetLanguageType, type);
        }

        #endregion
    }
}
