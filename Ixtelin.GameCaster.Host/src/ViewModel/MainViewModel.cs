/*
 * Acts as the host-side singleton that dispatches the client's commands and implements the service
 * interfaces the engine needs, forwarding each service call to the client as a request.
 * HandleMessage takes every incoming window message. A "Result" message completes a waiting
 * request in PendingReplies by its Guid. Any other message runs on the thread pool through the
 * IHandler export named by its type, and the answer goes back as "Result" under the command's
 * Guid. Initlize must run first, because every send uses _helper and goes to ParentProcessIntptr;
 * the host closes when the parent process exits.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Common.Windows;
using Ixtelin.GameCaster.GamecasterViewer;
using Ixtelin.GameCaster.Host.Handlers;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Host.ViewModel
{
    /// <summary>
    /// The host's side of the link to the client (the main program): it runs the engine
    /// (FPSService) in this process and stands in for the client's services the engine asks for.
    /// Commands from the client go to the IHandler export named by the message type and are
    /// answered with "Result" under the command's Guid; requests to the client wait for the
    /// client's "Result" with the request's Guid. Everything is logged into Logs.
    /// </summary>
    public class MainViewModel : SingletonBase<MainViewModel>, INotifyPropertyChanged, IGamecasterLogger,
        IConfigManager, IActivationInfoService, IGamesManagerService, IShareService, IGameCasterDetectModule, ILanguage
    {
        /// <summary>
        /// Set by Initlize. Every send goes through it, so a send made before Initlize fails.
        /// </summary>
        private WindowMessageHelper _helper;
        /// <summary>
        /// Holds only the assembly's types that carry an Export attribute. Handlers are looked up
        /// in it by contract name for each command.
        /// </summary>
        private readonly CompositionContainer _container;
        /// <summary>
        /// Tracks the requests sent to the client until the matching Result arrives or 60 s pass.
        /// </summary>
        private readonly PendingReplies _pending = new PendingReplies();
        /// <summary>
        /// Guards the read-append-write on Logs. PrintLog runs on both thread-pool and UI threads.
        /// </summary>
        private readonly object logLocker = new object();
        /// <summary>
        /// Created in Initlize with the host window's handle, then handed to the engine in
        /// InitlizeGameCasterAsync.
        /// </summary>
        private SystemManager _systemManager;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler OnProStatusChanged;

        public event EventHandler OnProFunctionOcuppy;

        /// <summary>
        /// The client's process id as text. WatchParentProcess parses it, and a value that doesn't
        /// name a running process closes the host.
        /// </summary>
        public string ParentProcessId { get; set; }

        /// <summary>
        /// The window that every message to the client is sent to.
        /// </summary>
        public IntPtr ParentProcessIntptr { get; set; }

        private string _Logs;
        /// <summary>
        /// Each PrintLog call sets a new, longer string. The setter raises PropertyChanged so that
        /// a bound view shows each added line.
        /// </summary>
        public string Logs
        {
            get
            {
                return _Logs;
            }
            set
            {
                _Logs = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Logs)));
            }
        }

        public MainViewModel()
        {
            Type[] types;
            try
            {
                // ReflectionTypeLoadException still carries the types that did load, with nulls
                // where types failed to load; the nulls are dropped.
                types = typeof(MainViewModel).Assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                // Where the WPF assemblies are missing, the types that use them don't load.
                types = ex.Types.Where(m => m != null).ToArray();
            }
            // Only types with an Export attribute declared on the type itself enter the catalog.
            // Inherited attributes are not counted.
            _container = new CompositionContainer(new TypeCatalog(types.Where(m => m.IsDefined(typeof(ExportAttribute), false))));
        }

        /// <summary>
        /// Takes the messages coming to the host's window and tells the client that the host is up,
        /// giving it that window's handle. The host closes when the client's process ends.
        /// </summary>
        public void Initlize(WindowMessageHelper helper)
        {
            _helper = helper;
            _helper.MessageReceived += Helper_MessageReceived;
            // The parent is checked before anything is sent, so a bad ParentProcessId closes the
            // host straight away.
            WatchParentProcess();
            var handle = _helper.HwndSource.Handle;
            _systemManager = new SystemManager();
            _systemManager.Initlize(handle);
            PrintLog($"Host started for {ParentProcessId}");
            // The handle goes to the client as an int. The request is not awaited, so Initlize
            // returns before the client answers or the 60 s wait ends.
            var _ = SendToClientAsync(CommandDefines.ToClientHostAppInitlized, handle.ToInt32());
        }

        private void WatchParentProcess()
        {
            try
            {
                // Int32.Parse throws on null or non-numeric text, and GetProcessById throws for an
                // id with no running process. Both land in the catch, which closes the host.
                var parent = Process.GetProcessById(Int32.Parse(ParentProcessId));
                // Exited fires only after EnableRaisingEvents is set to true.
                parent.EnableRaisingEvents = true;
                parent.Exited += (s, e) => CloseHost();
            }
            catch (Exception ex)
            {
                PrintLog($"Parent process {ParentProcessId} Ex:{ex.Message}");
                CloseHost();
            }
        }

        /// <summary>
        /// Closing the main window cleans the engine up and shuts the host down.
        /// </summary>
        public void CloseHost()
        {
            // Posting to the dispatcher lets any thread call this, including the Exited handler
            // and command handlers on the thread pool. It does nothing when there is no
            // Application, and closes nothing when there is no main window.
            System.Windows.Application.Current?.Dispatcher.InvokeAsync(() => System.Windows.Application.Current.MainWindow?.Close());
        }

        #region Messages

        private void Helper_MessageReceived(object sender, PipeData e)
        {
            HandleMessage(e);
        }

        internal void HandleMessage(PipeData e)
        {
            // A message without a type is dropped, and no answer is sent for it.
            if (e == null || string.IsNullOrEmpty(e.Type))
            {
                return;
            }
            // Answers to the host's own requests go to PendingReplies instead of being dispatched
            // as commands. A Guid with no waiter, because it timed out or is unknown, is dropped.
            if (e.Type == CommandDefines.Result)
            {
                _pending.Complete(e.Guid, e.DataInfo);
                return;
            }
            PrintLog($"Command {e.Type}");
            // Handlers run on the thread pool instead of in the message callback. Commands can
            // therefore run concurrently and finish in any order.
            Task.Run(async () =>
            {
                HandleResult result = null;
                try
                {
                    // An unknown type gives null rather than an exception. More than one matching
                    // export does throw, and the catch turns that into Failure.
                    var handler = _container.GetExportedValueOrDefault<IHandler>(e.Type);
                    // A missing handler still gets a Result, with null in place of a HandleResult,
                    // so the client's wait ends.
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
                // The TryParse result is ignored: the answer goes out whether or not the command's
                // Guid parsed.
                Guid.TryParse(e.Guid, out guid);
                await SendMessageAsync(CommandDefines.Result, result, guid);
            });
        }

        /// <summary>
        /// All outgoing traffic goes through here to the client's window, requests and answers
        /// alike.
        /// </summary>
        protected virtual Task SendMessageAsync(string type, object data, Guid guid)
        {
            return _helper.SendMessageAsync(ParentProcessIntptr, type, data, guid);
        }

        /// <summary>
        /// Sends a request to the client and returns the Data of the client's HandleResult as JSON
        /// text (null when the client answered nothing).
        /// </summary>
        private Task<string> SendToClientAsync(string type, object data = null)
        {
            // The lambda lets PendingReplies register the new Guid before anything is sent, so a
            // quick answer cannot arrive ahead of its waiter.
            return _pending.SendAsync(type, guid => SendMessageAsync(type, data, guid), PrintLog, "client");
        }

        private async Task<T> SendToClientAsync<T>(string type, object data = null)
        {
            var json = await SendToClientAsync(type, data);
            // No answer, a timeout or null data all give default(T): null for reference types and
            // false for bool.
            return string.IsNullOrEmpty(json) ? default(T) : JsonHelper.JsonDeserialize<T>(json);
        }

        public void PrintLog(string content)
        {
            Trace.WriteLine($"[Host] {content}");
            lock (logLocker)
            {
                // Each line starts with the time of day to the millisecond, such as 14:03:07.125.
                Logs = $"{Logs}{DateTime.Now:HH:mm:ss.fff} {content}{Environment.NewLine}";
            }
        }

        #endregion

        #region Engine

        /// <summary>
        /// Starts the engine with this view model standing in for the client's services, and passes
        /// the engine's recording and streaming states, game and focus changes and device changes on
        /// to the client.
        /// </summary>
        public async Task InitlizeGameCasterAsync()
        {
            // Six streaming-platform authorizations are handed to the engine along with the
            // services.
            var streamAuthorizations = new StreamAuthorization[]
            {
                new TwitchAuthorization(),
                new YoutubeAuthorization(),
                new AzubuAuthorization(),
                new DouyuAuthorization(),
                new HitboxAuthorization(),
                new PandaAuthorization(),
            };
            var service = FPSService.Instance;
            // This instance fills most of the engine's service slots itself. _systemManager must
            // already have been created by Initlize.
            service.InitInterface(this, this, _systemManager, streamAuthorizations, this, this, this, this, this);
            // Removing each handler before adding it keeps one subscription per event. Without
            // this, a repeated initialize command would make every change go to the client twice.
            service.RecordingStatusChanged -= Service_RecordingStatusChanged;
            service.RecordingStatusChanged += Service_RecordingStatusChanged;
            service.StreamingStatusChanged -= Service_StreamingStatusChanged;
            service.StreamingStatusChanged += Service_StreamingStatusChanged;
            service.GameChanged -= Service_GameChanged;
            service.GameChanged += Service_GameChanged;
            service.GameFocusChanged -= Service_GameFocusChanged;
            service.GameFocusChanged += Service_GameFocusChanged;
            service.DeviceChanged -= Service_DeviceChanged;
            service.DeviceChanged += Service_DeviceChanged;
            await service.InitModule();
        }

        /// <summary>
        /// async void because it is an event handler. The client's answer is ignored, and a missing
        /// answer only logs after 60 s.
        /// </summary>
        private async void Service_RecordingStatusChanged(object sender, RecordingStatus e)
        {
            await SendToClientAsync(CommandDefines.ToClientRecordingStatusChanged, e);
        }

        private async void Service_StreamingStatusChanged(object sender, StreamingStatus e)
        {
            await SendToClientAsync(CommandDefines.ToClientStreamingStatusChanged, e);
        }

        private async void Service_GameChanged(object sender, string e)
        {
            await SendToClientAsync(CommandDefines.ToClientGameChanged, e);
        }

        private async void Service_GameFocusChanged(object sender, bool e)
        {
            await SendToClientAsync(CommandDefines.ToClientGameFocusChanged, e);
        }

        /// <summary>
        /// The client takes the engine's device lists with the whole config.
        /// </summary>
        private async void Service_DeviceChanged(object sender, EventArgs e)
        {
            // The device change carries no data of its own; the client receives the whole config
            // instead.
            await SendToClientAsync(CommandDefines.ToClientDeviceChanged, FPSConfigManager.AllConfig);
        }

        /// <summary>
        /// The client takes the engine's whole config after a command changed it.
        /// </summary>
        public Task NotifyConfigChangedAsync()
        {
            // The handlers await this, so a command's own Result waits until the client answers
            // this notice or 60 s pass.
            return SendToClientAsync(CommandDefines.ToClientConfigChanged, FPSConfigManager.AllConfig);
        }

        public void RaiseOnProStatusChanged()
        {
            // This runs on the thread-pool thread that handles the client's command, so
            // subscribers are called on that thread.
            OnProStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseOnProFunctionOcuppy()
        {
            // Like RaiseOnProStatusChanged, this runs on the command's thread-pool thread.
            OnProFunctionOcuppy?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Streaming accounts (asked of the client)

        public async Task<object> ToClientStreamAuthorize(bool isInGame, StreamingPlatform platform)
        {
            // The answer is read as object: a JSON object comes back as a JObject, and a plain
            // value comes back as a simple value. The result is null when the client answered
            // nothing or timed out.
            var json = await SendToClientAsync(CommandDefines.ToClientStreamAuthorize, new StreamAuthorizeParameter() { IsInGame = isInGame, Platform = platform });
            return string.IsNullOrEmpty(json) ? null : JsonHelper.JsonDeserialize<object>(json);
        }

        public async Task<object> ToClientStreamAccountValid(object info, StreamingPlatform platform)
        {
            var json = await SendToClientAsync(CommandDefines.ToClientStreamAccountIsValid, new StreamAccountValidParameter() { Info = info, Platform = platform });
            return string.IsNullOrEmpty(json) ? null : JsonHelper.JsonDeserialize<object>(json);
        }

        /// <summary>
        /// Awaited only for the client's reply; nothing in that reply is used.
        /// </summary>
        public Task ToClientStreamDeauthorize(StreamingPlatform platform)
        {
            return SendToClientAsync(CommandDefines.ToClientStreamDeleteAccount, platform);
        }

        #endregion

        #region IConfigManager

        public Task SaveConfigAsync(ConfigCarrier config)
        {
            // The engine's save is complete once the client answers or 60 s pass.
            return SendToClientAsync(CommandDefines.ToClientSaveConfig, config);
        }

        public Task<AllConfig> LoadConfigAsync()
        {
            // The engine gets a null config if the client doesn't answer within 60 s.
            return SendToClientAsync<AllConfig>(CommandDefines.ToClientLoadConfig);
        }

        public Task<string> GetDefaultBRB()
        {
            return SendToClientAsync<string>(CommandDefines.ToClientGetDefaultBRB);
        }

        public Task<string> GetDefaultLogo()
        {
            return SendToClientAsync<string>(CommandDefines.ToClientGetDefaultLogo);
        }

        #endregion

        #region IActivationInfoService

        public Task ReleaseProFunction()
        {
            return SendToClientAsync(CommandDefines.ToClientReleaseProFunction);
        }

        public async Task<ActivationData> GetActivationInfo()
        {
            // A missing answer becomes an empty ActivationData, so this method never returns null.
            return await SendToClientAsync<ActivationData>(CommandDefines.ToClientGetActivationInfo) ?? new ActivationData();
        }

        public Task OcuppyProFuncion()
        {
            return SendToClientAsync(CommandDefines.ToClientOcuppyProFuncion);
        }

        public Task ShowUpgradToPro()
        {
            return SendToClientAsync(CommandDefines.ToClientShowUpgradToPro);
        }

        #endregion

        #region IGamesManagerService

        public Task<string> GetGameNameAsync(int pid)
        {
            // Returns null when the client gives no name.
            return SendToClientAsync<string>(CommandDefines.ToClientGetGameName, pid);
        }

        #endregion

        #region IShareService

        public Task<bool> IsLogin(SharePlatform platform)
        {
            // Each share call reads a missing answer as false.
            return SendToClientAsync<bool>(CommandDefines.ToClientShareServiceIsLogin, platform);
        }

        public Task<bool> Login(SharePlatform platform)
        {
            return SendToClientAsync<bool>(CommandDefines.ToClientShareServiceLogin, platform);
        }

        public Task<bool> Logout(SharePlatform platform)
        {
            return SendToClientAsync<bool>(CommandDefines.ToClientShareServiceLogout, platform);
        }

        public Task<bool> ShareText(string title, string desc, SharePlatform platform)
        {
            return SendToClientAsync<bool>(CommandDefines.ToClientShareServiceShareText, new { Title = title, Desc = desc, Platform = platform });
        }

        #endregion

        #region IGameCasterDetectModule

        /// <summary>
        /// The engine's activity reports go to the client as anonymous objects. Each call waits for
        /// the client's Result, as every request does.
        /// </summary>
        public Task StartRecordingAsync(string gameName, string videoCardName, bool isWinonaExist, TriggerType trigger)
        {
            return SendToClientAsync(CommandDefines.ToClientBigDataStartRecording, new { GameName = gameName, VideoCardName = videoCardName, IsWinonaExist = isWinonaExist, Trigger = trigger });
        }

        public Task StopRecordingAsync(string gameName, TimeSpan recordTime, TriggerType trigger)
        {
            return SendToClientAsync(CommandDefines.ToClientBigDataStopRecording, new { GameName = gameName, RecordTime = recordTime, Trigger = trigger });
        }

        public Task StartStreamingAsync(string gameName, string streamingPlatform, string videoCardName, bool isWinonaExist, TriggerType trigger)
        {
            return SendToClientAsync(CommandDefines.ToClientBigDataStartStreaming, new { GameName = gameName, Platform = streamingPlatform, VideoCardName = videoCardName, IsWinonaExist = isWinonaExist, Trigger = trigger });
        }

        public Task StopStreamingAsync(string gameName, TimeSpan recordTime, string streamingPlatform, TriggerType trigger)
        {
            return SendToClientAsync(CommandDefines.ToClientBigDataStopStreaming, new { GameName = gameName, RecordTime = recordTime, Platform = streamingPlatform, Trigger = trigger });
        }

        public Task CaptureImageAsync(string gameName, TriggerType trigger)
        {
            return SendToClientAsync(CommandDefines.ToClientBigDataCaptureImage, new { GameName = gameName, Trigger = trigger });
        }

        #endregion

        #region ILanguage

        /// <summary>
        /// Returns null text when the client doesn't answer.
        /// </summary>
        public Task<string> GetTextAsync(string key)
        {
            return SendToClientAsync<string>(CommandDefines.ToClientGetLanguageText, key);
        }

        #endregion
    }
}
