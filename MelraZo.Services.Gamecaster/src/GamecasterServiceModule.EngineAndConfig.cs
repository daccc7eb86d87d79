/*
 * Holds the Gamecaster module's bindable state and commands, starts and drives the capture engine,
 * and keeps its config stored. EnableGamecastAsync is the entry point: the first enable runs
 * StartEngineAsync, which saves the module's config, hands the SDK adapters to the inter-process
 * service, hooks its status events, adopts the engine's config and starts a one-second timer. From
 * then on the engine's recording, streaming, game and focus events update the bindable properties
 * and the control panel notification. Commands that need the engine return early while
 * GameCasterService is null. Setting Config moves a PropertyChanged watcher onto the new
 * instance's sections, so any edit leads to a debounced SaveConfig. That save is skipped while
 * hotkeys are being restored.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Modularity;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Gamecaster.Events;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Toolkit.Interactivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCasterEx;
using Ixtelin.Toolkit.Language;

namespace MelraZo.Services.Gamecaster
{
    /// <summary>
    /// Rest of the module: the bindable state the pages use, the commands, the engine start-up over
    /// FPSService in the host process (GameCasterServiceEx's inter-process service), config load/save/migration and the
    /// device, language and activation handlers.
    /// </summary>
    public partial class GamecasterServiceModule
    {
        /// <summary>
        /// Where the settings of the previous version live (account user settings).
        /// </summary>
        private const string OldConfigFolder = "Gamecaster";
        /// <summary>
        /// Together with OldConfigFolder, the folder and name that LoadOldConfig passes to the
        /// account service's user-setting lookup.
        /// </summary>
        private const string OldConfigName = "Config";

        /// <summary>
        /// Used by LoadOldConfig to read the previous version's settings from the signed-in
        /// account.
        /// </summary>
        private IAccountService _accountService;
        /// <summary>
        /// Created in StartEngineAsync and handed to the engine. It stays null until the engine has
        /// started, which is why Release disposes it with a null-conditional call.
        /// </summary>
        private Logger _logger;
        /// <summary>
        /// The instance whose sections currently carry Config_PropertyChanged. It is kept apart
        /// from _config so WatchConfig can unhook the old instance before hooking the new one, and
        /// so the handler can tell when the root object itself reports a change.
        /// </summary>
        private AllConfig _watchedConfig;

        #region Binable Property

        /// <summary>
        /// Written into each new config as its watermark image path by CreateDefaultConfig.
        /// </summary>
        public string DefaultLogo { get; private set; }

        /// <summary>
        /// Written into each new config as its BRB image path by CreateDefaultConfig.
        /// </summary>
        public string DefaultBRB { get; private set; }

        /// <summary>
        /// The engine service; null until capture has been enabled once.
        /// </summary>
        public AbstractGameCasterService GameCasterService { get; private set; }

        /// <summary>
        /// Set by GameCasterService.InitGamesService; gives the engine the running game's name.
        /// </summary>
        public IGamesService GamesService { get; set; }

        /// <summary>
        /// Set from the app's language tag in Resource_LanguageChanged.
        /// </summary>
        public string CurrentLanguage
        {
            get { return _CurrentLanguage; }
            set
            {
                // An equal value returns before notifying, so bindings get PropertyChanged only on
                // a real change. Every setter below follows the same pattern.
                if (_CurrentLanguage == value)
                {
                    return;
                }
                _CurrentLanguage = value;
                OnPropertyChanged(CurrentLanguagePropertyName);
            }
        }

        /// <summary>
        /// The encoder chosen for recordings; choosing one writes it into the capture config.
        /// </summary>
        public EncoderObject RecordEncoder
        {
            get { return _RecordEncoder; }
            set
            {
                if (_RecordEncoder == value)
                {
                    return;
                }
                _RecordEncoder = value;
                // While no config is loaded, only the selection changes. Otherwise the choice is
                // written into the config, and the section watcher then schedules a save.
                if (value != null && Config != null)
                {
                    Config.VideoCaptureConfig.Encoder = value.Encoder;
                }
                OnPropertyChanged(RecordEncoderPropertyName);
            }
        }

        /// <summary>
        /// The encoder chosen for streams; choosing one writes it into the streaming config.
        /// </summary>
        public EncoderObject StreamEncoder
        {
            get { return _StreamEncoder; }
            set
            {
                if (_StreamEncoder == value)
                {
                    return;
                }
                _StreamEncoder = value;
                // Same as RecordEncoder, but it writes the streaming section, so recordings and
                // streams can use different encoders.
                if (value != null && Config != null)
                {
                    Config.StreamingConfig.Encoder = value.Encoder;
                }
                OnPropertyChanged(StreamEncoderPropertyName);
            }
        }

        /// <summary>
        /// Replaced as a whole by RefreshEncoderListAsync. Download progress is later written into
        /// its entries in place by RaiseComponentDownlaodInfoChangedEvent.
        /// </summary>
        public ObservableCollection<EncoderObject> EncoderList
        {
            get { return _EncoderList; }
            set
            {
                if (_EncoderList == value)
                {
                    return;
                }
                _EncoderList = value;
                OnPropertyChanged(EncoderListPropertyName);
            }
        }

        /// <summary>
        /// Set by UpdateProStatusAsync, which falls back to false when the activation info can't be
        /// read.
        /// </summary>
        public bool IsPro
        {
            get { return _IsPro; }
            set
            {
                if (_IsPro == value)
                {
                    return;
                }
                _IsPro = value;
                OnPropertyChanged(IsProPropertyName);
            }
        }

        /// <summary>
        /// True while a streaming account is being signed in or removed.
        /// </summary>
        public bool AccountOperationBusy
        {
            get { return _AccountOperationBusy; }
            set
            {
                if (_AccountOperationBusy == value)
                {
                    return;
                }
                _AccountOperationBusy = value;
                OnPropertyChanged(AccountOperationBusyPropertyName);
            }
        }

        /// <summary>
        /// The capture card the console viewer opens.
        /// </summary>
        public Webcam VideoCaptureCard
        {
            // The user's chosen card. UpdateVideoCaptureCard keeps it while that card is still
            // listed, and otherwise falls back to VideoCardDevice.
            get { return videoCaptureCard; }
            set
            {
                if (videoCaptureCard == value)
                {
                    return;
                }
                videoCaptureCard = value;
                OnPropertyChanged(VideoCaptureCardPropertyName);
            }
        }

        /// <summary>
        /// Changed through UpdateVideoCaptureCard, which publishes VideoCardDeviceChangedEvent
        /// whenever this flips.
        /// </summary>
        public bool HasVideoCaptureCard
        {
            get { return hasVideoCaptureCard; }
            set
            {
                if (hasVideoCaptureCard == value)
                {
                    return;
                }
                hasVideoCaptureCard = value;
                OnPropertyChanged(HasVideoCaptureCardPropertyName);
            }
        }

        /// <summary>
        /// Replacing the config moves the save watcher to the new instance.
        /// </summary>
        public AllConfig Config
        {
            get { return _config; }
            set
            {
                // Identity is compared rather than equality, because the save watcher is tied to
                // the instance.
                if (ReferenceEquals(_config, value))
                {
                    return;
                }
                _config = value;
                // The watcher is moved before the change notice, so edits that listeners make to
                // the new config in response are already watched and saved.
                WatchConfig(value);
                OnPropertyChanged(ConfigPropertyName);
            }
        }

        /// <summary>
        /// Its IsBusy flag guards EnableGamecastAsync against re-entry. Setting IsBusy changes the
        /// object in place and does not pass through this setter.
        /// </summary>
        public ServiceStatus ServiceStatus
        {
            get { return _ServiceStatus; }
            set
            {
                if (_ServiceStatus == value)
                {
                    return;
                }
                _ServiceStatus = value;
                OnPropertyChanged(ServiceStatusPropertyName);
            }
        }

        /// <summary>
        /// The first capture card the engine found; null when none is plugged in.
        /// </summary>
        public Webcam VideoCardDevice
        {
            get { return _VideoCardDevice; }
            set
            {
                if (_VideoCardDevice == value)
                {
                    return;
                }
                _VideoCardDevice = value;
                OnPropertyChanged(VideoCardDevicePropertyName);
            }
        }

        /// <summary>
        /// Fed by the engine's GameChanged event.
        /// </summary>
        public string CurrentGameName
        {
            get { return _CurrentGameName; }
            set
            {
                if (_CurrentGameName == value)
                {
                    return;
                }
                _CurrentGameName = value;
                OnPropertyChanged(CurrentGameNamePropertyName);
            }
        }

        /// <summary>
        /// Holds whole seconds, written by UpdateTimes. The timer's Elapsed event runs on a
        /// thread-pool thread, so these notices can come from off the UI thread.
        /// </summary>
        public TimeSpan RecordingTime
        {
            get { return _RecordingTime; }
            set
            {
                if (_RecordingTime == value)
                {
                    return;
                }
                _RecordingTime = value;
                OnPropertyChanged(RecordingTimePropertyName);
            }
        }

        public TimeSpan StreamingTime
        {
            get { return _StreamingTime; }
            set
            {
                if (_StreamingTime == value)
                {
                    return;
                }
                _StreamingTime = value;
                OnPropertyChanged(StreamingTimePropertyName);
            }
        }

        /// <summary>
        /// UpdateControlPanel counts any value other than Complete as a running stream.
        /// </summary>
        public StreamingStatus StreamingStatus
        {
            get { return _StreamingStatus; }
            set
            {
                if (_StreamingStatus == value)
                {
                    return;
                }
                _StreamingStatus = value;
                OnPropertyChanged(StreamingStatusPropertyName);
            }
        }

        /// <summary>
        /// Only Started counts as running for the control panel.
        /// </summary>
        public RecordingStatus RecordingStatus
        {
            get { return _RecordingStatus; }
            set
            {
                if (_RecordingStatus == value)
                {
                    return;
                }
                _RecordingStatus = value;
                OnPropertyChanged(RecordingStatusPropertyName);
            }
        }

        /// <summary>
        /// True while a stop-recording request is running.
        /// </summary>
        public bool IsStopRecording
        {
            // Lets StopRecordCommand ignore further presses while a stop is pending, and lets the
            // UI show that wait.
            get { return _IsStopRecording; }
            set
            {
                if (_IsStopRecording == value)
                {
                    return;
                }
                _IsStopRecording = value;
                OnPropertyChanged(IsStopRecordingPropertyName);
            }
        }

        /// <summary>
        /// True while a stop-streaming request is running.
        /// </summary>
        public bool IsStopStreaming
        {
            get { return _IsStopStreaming; }
            set
            {
                if (_IsStopStreaming == value)
                {
                    return;
                }
                _IsStopStreaming = value;
                OnPropertyChanged(IsStopStreamingPropertyName);
            }
        }

        #endregion

        #region Commands

        public DelegateCommand<EncoderObject> RedownloadComponentCommand
        {
            get
            {
                // Built lazily and then reused, so bindings always receive the same command
                // instance.
                return _RedownloadComponentCommand ?? (_RedownloadComponentCommand = new DelegateCommand<EncoderObject>(async encoder =>
                {
                    // A null parameter maps to a null component and returns here, before encoder
                    // is dereferenced. Built-in encoders also return here, for example HEVC,
                    // because ConvertComponent gives null for it. x264 maps to ComponentTypes.X264
                    // and goes on to download.
                    var component = ConvertComponent(encoder == null ? (Encoder?)null : encoder.Encoder);
                    if (component == null)
                    {
                        return;
                    }
                    // Set before the download starts so the entry shows progress at once. Later
                    // progress and the final state arrive through
                    // RaiseComponentDownlaodInfoChangedEvent.
                    encoder.IsDownloading = true;
                    await _componentService.StartDownloadComponent(component.Value);
                }));
            }
        }

        public DelegateCommand DeleteAccountCommand
        {
            get
            {
                return _DeleteAccountCommand ?? (_DeleteAccountCommand = new DelegateCommand(async () =>
                {
                    // Before the engine has started there is no streaming account to remove.
                    if (GameCasterService == null)
                    {
                        return;
                    }
                    AccountOperationBusy = true;
                    try
                    {
                        await GameCasterService.DeleteCurrentStreamingAccountAsync();
                    }
                    catch (Exception ex)
                    {
                        LogService.Error($"DeleteCurrentStreamingAccount ex:{ex}");
                    }
                    // Cleared after the try/catch, so the busy flag drops even when the delete
                    // throws.
                    AccountOperationBusy = false;
                }));
            }
        }

        /// <summary>
        /// Puts the fourteen hotkeys back to their defaults.
        /// </summary>
        public DelegateCommand RestoreCommand
        {
            get
            {
                return _RestoreCommand ?? (_RestoreCommand = new DelegateCommand(async () =>
                {
                    // Suppresses the debounced saves in Config_PropertyChanged while fourteen
                    // hotkeys are rewritten one by one. A single SaveConfig follows instead.
                    isRestoringHotkey = true;
                    try
                    {
                        if (GameCasterService != null)
                        {
                            // The engine's hotkeys and the module's config are both reset. Each
                            // step is skipped when its object is missing.
                            await GameCasterService.RestoreHotKey();
                        }
                        if (Config != null)
                        {
                            AllConfig.RestoreHotkeyConfig(Config);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error($"RestoreHotKey ex:{ex}");
                    }
                    // Cleared before the save, and the save runs even when the restore threw, so
                    // whatever was reset gets stored.
                    isRestoringHotkey = false;
                    await SaveConfig();
                }));
            }
        }

        public DelegateCommand<GamecasterEventTrigger?> StopRecordCommand
        {
            get
            {
                return _StopRecordCommand ?? (_StopRecordCommand = new DelegateCommand<GamecasterEventTrigger?>(async trigger =>
                {
                    // A press while a stop is pending is ignored. IsStopRecording is reset after
                    // the catch, so a failed stop allows another try.
                    if (GameCasterService == null || IsStopRecording)
                    {
                        return;
                    }
                    IsStopRecording = true;
                    try
                    {
                        await GameCasterService.StopRecord();
                    }
                    catch (Exception ex)
                    {
                        LogService.Error($"StopRecord ex:{ex}");
                    }
                    IsStopRecording = false;
                }));
            }
        }

        public DelegateCommand<GamecasterEventTrigger?> StopStreamCommand
        {
            get
            {
                return _StopStreamCommand ?? (_StopStreamCommand = new DelegateCommand<GamecasterEventTrigger?>(async trigger =>
                {
                    // Same guard as StopRecordCommand, using IsStopStreaming.
                    if (GameCasterService == null || IsStopStreaming)
                    {
                        return;
                    }
                    IsStopStreaming = true;
                    try
                    {
                        await GameCasterService.StopStream();
                    }
                    catch (Exception ex)
                    {
                        LogService.Error($"StopStream ex:{ex}");
                    }
                    IsStopStreaming = false;
                }));
            }
        }

        /// <summary>
        /// The parameter is the new state (the toggle's IsChecked); null switches the current one.
        /// </summary>
        public DelegateCommand<bool?> EnableGameCasterCommand
        {
            get
            {
                return enableGameCasterCommand ?? (enableGameCasterCommand = new DelegateCommand<bool?>(async isEnable =>
                {
                    // Ignored before the config is loaded and while a previous enable or disable
                    // is still running.
                    if (Config == null || ServiceStatus.IsBusy)
                    {
                        return;
                    }
                    // For example, a null parameter with IsEnableGamecast currently true passes
                    // false, which turns capture off.
                    await EnableGamecastAsync(isEnable ?? !Config.CommonConfig.IsEnableGamecast);
                }));
            }
        }

        /// <summary>
        /// The parameter is the input type of the capture card to show.
        /// </summary>
        public DelegateCommand<string> OpenConsoViewerCommand
        {
            get
            {
                return _OpenConsoViewerCommand ?? (_OpenConsoViewerCommand = new DelegateCommand<string>(async inputType =>
                {
                    if (GameCasterService == null)
                    {
                        return;
                    }
                    // With no input type given, the first input of the selected card is used.
                    // Without a card, the empty or null value is passed on as it is.
                    if (string.IsNullOrEmpty(inputType) && VideoCaptureCard != null && VideoCaptureCard.InputTypes != null)
                    {
                        inputType = VideoCaptureCard.InputTypes.FirstOrDefault();
                    }
                    try
                    {
                        await GameCasterService.OpenConsoleViewer(inputType);
                    }
                    catch (Exception ex)
                    {
                        LogService.Error($"OpenConsoleViewer ex:{ex}");
                    }
                }));
            }
        }

        /// <summary>
        /// Opens the activation dialog; activation itself goes through IActivationService.
        /// </summary>
        public DelegateCommand BuyProCommand
        {
            get
            {
                return _BuyProCommand ?? (_BuyProCommand = new DelegateCommand(() =>
                {
                    // The title is the two localized texts joined with nothing between them.
                    var nt = new Notification { Title = $"{LanguageService.GetText("Gamecaster_CortexGamecasterEx")}{LanguageService.GetText("Gamecaster_GameCastPro")}" };
                    DialogService.Show("Gamecaster_BuyPro", WindowStartupLocation.CenterOwner, nt);
                }));
            }
        }

        #endregion

        #region IMelraZoModule

        public string PreRelease(bool canConfirm)
        {
            // Nothing is asked before release; null is returned whatever canConfirm is.
            return null;
        }

        public string PreUserLogout(bool canConfirm)
        {
            // Same as PreRelease: null regardless of canConfirm.
            return null;
        }

        /// <summary>
        /// Stops recording and streaming and shuts the engine down.
        /// </summary>
        public async Task Release()
        {
            // Unhooked first, so a language change during shutdown no longer reaches the engine.
            LanguageService.Resource.LanguageChanged -= Resource_LanguageChanged;
            if (timer != null)
            {
                // Stops the one-second UpdateTimes ticks. The timer exists only after the engine
                // has started.
                timer.Stop();
            }
            if (GameCasterService != null)
            {
                try
                {
                    // A failing cleanup is only logged, so the logger below is still disposed.
                    await GameCasterService.Cleanup();
                }
                catch (Exception ex)
                {
                    LogService.Error($"GameCaster Cleanup ex:{ex}");
                }
            }
            _logger?.Dispose();
        }

        public Task UserLoggedOut()
        {
            // Logging out can change the activation, so the Pro state is read again.
            return UpdateProStatusAsync();
        }

        /// <summary>
        /// The activation belongs to the signed-in user, so the Pro state is read again.
        /// </summary>
        public Task UserLoggedIn()
        {
            return UpdateProStatusAsync();
        }

        #endregion

        #region Engine

        /// <summary>
        /// Turns capture on or off. The first call starts the engine: it gets the SDK adapters, the
        /// current config is saved for it to load, and from then on the module shows the engine's
        /// config. Publishes GamecasterEnabledEvent when the setting changes.
        /// </summary>
        public async Task EnableGamecastAsync(bool isEnable)
        {
            // Held for the whole call and cleared in finally, so a failure can't leave the enable
            // command locked.
            ServiceStatus.IsBusy = true;
            try
            {
                // Read before anything changes, so GamecasterEnabledEvent is published only when
                // the setting really flips.
                var wasEnabled = Config.CommonConfig.IsEnableGamecast;
                if (GameCasterService == null)
                {
                    // Turning capture off before the engine exists never starts it. Only the
                    // config and overlay flags are cleared and saved.
                    if (!isEnable)
                    {
                        Config.CommonConfig.IsEnableGamecast = false;
                        SetOverlay(false);
                        await SaveConfig();
                        if (wasEnabled)
                        {
                            EventService.GetEvent<GamecasterEnabledEvent>().Publish(false);
                        }
                        return;
                    }
                    // Sets GameCasterService for the call below. If start-up throws, the catch
                    // logs it and GameCasterService stays null, so the next enable runs start-up
                    // again.
                    await StartEngineAsync();
                }

                // The result is only logged. The config takes the requested state even so.
                var result = await GameCasterService.EnableGamecastAsync(isEnable);
                LogService.Info($"EnableGamecastAsync {isEnable} result:{result}");
                Config.CommonConfig.IsEnableGamecast = isEnable;
                if (isEnable)
                {
                    // The encoder list is fetched only when turning on, because it needs a running
                    // engine.
                    await RefreshEncoderListAsync();
                }
                await SaveConfig();
                if (wasEnabled != isEnable)
                {
                    EventService.GetEvent<GamecasterEnabledEvent>().Publish(isEnable);
                }
            }
            catch (Exception ex)
            {
                LogService.Error($"EnableGamecastAsync ex:{ex}");
            }
            finally
            {
                ServiceStatus.IsBusy = false;
            }
        }

        private async Task StartEngineAsync()
        {
            // The engine loads its config through IConfigManager, so the module's config is stored
            // first (a migrated config exists only in memory until then).
            await SaveConfig();

            // The logger must exist before InitInterface, which receives it.
            _logger = new Logger();
            _logger.InitializeLog("Gamecaster");
            // The adapter reads GamesService from this module on each call, so a games service set
            // later is still used.
            _gameManager = new GameManagerServiceForSDK(this);

            // The returned service is the instance every later engine call in this module goes
            // through.
            var service = GameCasterServiceEx.Instance.EnableInterProcess(true);
            var streamAuthorizations = StreamAuthorizationForSDK.CreateAll(IocService.GetInstance<IThirdpartAccountService>());
            // The adapters are handed over before InitModule, so they are in place when the engine
            // initializes.
            service.InitInterface(_configManager, _activationService, _systemManager, _gameManager, streamAuthorizations, _logger, _shareServices, new BigDataServiceForSDK());
            // Handlers are attached before InitModule, so any status change raised during
            // initialization is seen.
            service.RecordingStatusChanged += GameCasterService_RecordingStatusChanged;
            service.StreamingStatusChanged += GameCasterService_StreamingStatusChanged;
            service.GameChanged += GameCasterService_GameChanged;
            service.GameFocusChanged += GameCasterService_GameFocusChanged;
            await service.InitModule();
            // Assigned only after InitModule succeeds, so commands stay disabled until the engine
            // is ready.
            GameCasterService = service;
            if (service.Config != null)
            {
                // The engine's config replaces the module's through the Config setter, which moves
                // the save watcher. If the engine has none, the module keeps its own.
                Config = service.Config;
            }
            // The language is pushed after the config is adopted, so it matches the app's current
            // tag rather than whatever the loaded config held.
            await service.SetLanguageTypeAsync(ConvertLanguageType(LanguageService.Resource.CurrentLanguageTag));
            // Reads the capture cards from the adopted config's DeviceConfig.
            UpdateVideoCaptureCard();

            // Ticks every 1000 ms and repeats until Release stops it. Between status changes,
            // UpdateTimes advances the shown times from here.
            timer = new System.Timers.Timer(1000);
            timer.Elapsed += (s, e) => UpdateTimes();
            timer.Start();
            // The Pro state is read once the engine and its activation adapter are running.
            await UpdateProStatusAsync();
        }

        private void GameCasterService_RecordingStatusChanged(object sender, RecordingStatus e)
        {
            RecordingStatus = e;
            // The engine's stopwatch is taken at each status change. When it is null, UpdateTimes
            // leaves the last shown time unchanged.
            recordStopwatch = GameCasterService?.RecordingStopwatch;
            UpdateTimes();
            UpdateControlPanel();
        }

        private void GameCasterService_StreamingStatusChanged(object sender, StreamingStatus e)
        {
            StreamingStatus = e;
            streamStopWatch = GameCasterService?.StreamingStopwatch;
            UpdateTimes();
            UpdateControlPanel();
        }

        /// <summary>
        /// While recording or streaming runs, the control panel (stop buttons and times) is shown
        /// as a system notification; it closes once both have stopped.
        /// </summary>
        private void UpdateControlPanel()
        {
            // For example, recording not Started and streaming Complete means nothing is running,
            // so the panel closes. Any other streaming status keeps it open.
            var isRunning = RecordingStatus == RecordingStatus.Started || StreamingStatus != StreamingStatus.Complete;
            // Engine events may arrive off the UI thread, so the notification work is marshalled
            // to the dispatcher. Without a current Application nothing happens.
            Application.Current?.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (isRunning && _systemNotificationItem == null)
                {
                    var notification = new SystemNotification() { IsAutoClose = false, IsClickEnabled = false, IsCloseByClick = false };
                    // The close callback clears the field when the panel is closed some other way,
                    // so a later start shows a new one.
                    _systemNotificationItem = SystemNotificationService.Show(PageNames.Gamecaster_ControlPanel, notification, null, n => _systemNotificationItem = null);
                }
                else if (!isRunning && _systemNotificationItem != null)
                {
                    var item = _systemNotificationItem;
                    // The field is cleared before FinishInteraction, so the close callback and a
                    // later show never see the old item.
                    _systemNotificationItem = null;
                    item.FinishInteraction?.Invoke();
                }
            }));
        }

        private void GameCasterService_GameChanged(object sender, string e)
        {
            CurrentGameName = e;
        }

        private void GameCasterService_GameFocusChanged(object sender, bool e)
        {
            // Repeated values are dropped, so GameFocusChanged is published only on transitions.
            if (lastGameFocused == e)
            {
                return;
            }
            lastGameFocused = e;
            EventService.GetEvent<GameFocusChanged>().Publish(e);
        }

        private void UpdateTimes()
        {
            if (recordStopwatch != null)
            {
                // Rounded down to whole seconds. For example, 75.8 s shows as 75 s, and the
                // equality check in the setter then suppresses repeat notices within the same
                // second.
                RecordingTime = TimeSpan.FromSeconds(Math.Floor(recordStopwatch.Elapsed.TotalSeconds));
            }
            if (streamStopWatch != null)
            {
                StreamingTime = TimeSpan.FromSeconds(Math.Floor(streamStopWatch.Elapsed.TotalSeconds));
            }
        }

        private async Task RefreshEncoderListAsync()
        {
            List<Encoder> encoders = null;
            try
            {
                encoders = await GameCasterService.GetEncoderListAsync();
            }
            catch (Exception ex)
            {
                // A failed query is only a warning. The current list and selections stay as they
                // were.
                LogService.Warn($"GetEncoderListAsync ex:{ex}");
            }
            if (encoders == null)
            {
                return;
            }
            var list = new ObservableCollection<EncoderObject>();
            foreach (var encoder in encoders)
            {
                var component = ConvertComponent(encoder);
                list.Add(new EncoderObject()
                {
                    Encoder = encoder,
                    Desc = encoder.ToString(),
                    NeedPro = encoder == Encoder.HEVC,
                    IsReady = component == null || await _componentService.DetectComponent(component.Value),
                });
            }
            EncoderList = list;
            // The config's encoder is kept when the list contains it, otherwise the first entry is
            // used. Picking the first writes it back into the config. With an empty list the
            // selection becomes null and the config is left alone.
            RecordEncoder = list.FirstOrDefault(m => m.Encoder == Config.VideoCaptureConfig.Encoder) ?? list.FirstOrDefault();
            StreamEncoder = list.FirstOrDefault(m => m.Encoder == Config.StreamingConfig.Encoder) ?? list.FirstOrDefault();
        }

        /// <summary>
        /// The encoders that come as downloadable components; null for the built-in ones. The
        /// component service detects and downloads both x264 builds for X264.
        /// </summary>
        private static ComponentTypes? ConvertComponent(Encoder? encoder)
        {
            // A null encoder falls to default and gives null.
            switch (encoder)
            {
                case Encoder.openh264:
                    return ComponentTypes.OpenH264;
                case Encoder.x264:
                    return ComponentTypes.X264;
                default:
                    return null;
            }
        }

        private async Task UpdateProStatusAsync()
        {
            try
            {
                var info = await _activationService.GetActivationInfo();
                // Any failure, including an exception while reading, ends with IsPro false.
                IsPro = info.IsPro;
            }
            catch (Exception ex)
            {
                LogService.Warn($"GetActivationInfo ex:{ex}");
                IsPro = false;
            }
        }

        public void LoginStreamingPlatform(StreamingPlatform platform)
        {
            // Started without awaiting, so callers get no completion or exception. Outcomes show
            // only through AccountOperationBusy and the log.
            LoginStreamingPlatformAsync(platform);
        }

        private async void LoginStreamingPlatformAsync(StreamingPlatform platform)
        {
            // Ignored before the engine exists and while another sign-in or removal runs.
            if (GameCasterService == null || AccountOperationBusy)
            {
                return;
            }
            AccountOperationBusy = true;
            try
            {
                await GameCasterService.LoginStreamingPlatformAsync(platform);
            }
            catch (Exception ex)
            {
                LogService.Error($"LoginStreamingPlatform {platform} ex:{ex}");
            }
            AccountOperationBusy = false;
        }

        #endregion

        #region Config

        private Task<AllConfig> CreateDefaultConfig()
        {
            // Builds the config on a thread-pool thread rather than the caller's.
            return Task.Run(() =>
            {
                var config = AllConfig.CreateDefaultConfig();
                config.CommonConfig.BRBImagePath = DefaultBRB;
                config.CommonConfig.WaterMarkImagePath = DefaultLogo;
                // A missing language resource gives a null tag, which maps to English.
                config.CommonConfig.LanguageType = ConvertLanguageType(LanguageService.Resource?.CurrentLanguageTag);
                return config;
            });
        }

        /// <summary>
        /// The previous version's settings (XML whose FPSConfig element holds JSON); null when
        /// there are none or they can't be read.
        /// </summary>
        private async Task<string> LoadOldConfig()
        {
            try
            {
                var setting = await _accountService.GetUserSettingAsync(OldConfigFolder, OldConfigName);
                // A missing setting gives null, the same as a read failure.
                return setting?.StringValue;
            }
            catch (Exception ex)
            {
                LogService.Warn($"LoadOldConfig ex:{ex}");
                return null;
            }
        }

        internal AllConfig ConvertOldConfig(string oldConfig)
        {
            // A null result passes through unchanged. Otherwise the language is set from the app's
            // current tag, whatever the old settings held.
            var config = TransformConfig(oldConfig);
            if (config != null)
            {
                config.CommonConfig.LanguageType = ConvertLanguageType(LanguageService.Resource?.CurrentLanguageTag);
            }
            return config;
        }

        public Task SaveConfig()
        {
            if (Config == null)
            {
                // Returns an already completed task so callers can always await.
                return Task.FromResult(0);
            }
            // The carrier tags the config as "AllConfig" for the config manager.
            return _configManager.SaveConfigAsync(new ConfigCarrier() { Config = Config, ConfigTypeName = "AllConfig" });
        }

        /// <summary>
        /// Every change inside the config is saved once changes have stopped for 2 s.
        /// </summary>
        private void WatchConfig(AllConfig config)
        {
            // The previous instance is unhooked first, so a replaced config no longer triggers
            // saves and no section keeps two handlers.
            if (_watchedConfig != null)
            {
                foreach (var section in GetSections(_watchedConfig))
                {
                    section.PropertyChanged -= Config_PropertyChanged;
                }
            }
            _watchedConfig = config;
            if (config != null)
            {
                foreach (var section in GetSections(config))
                {
                    section.PropertyChanged += Config_PropertyChanged;
                }
            }
        }

        private static IEnumerable<INotifyPropertyChanged> GetSections(AllConfig config)
        {
            // The root plus nine sections; OfType drops those that are null or don't raise
            // PropertyChanged. The root is included so that replacing a whole section is noticed.
            return new object[] { config, config.CommonConfig, config.ScreenshotConfig, config.VideoCaptureConfig,
                config.ShortcutKeyConfig, config.StreamingConfig, config.WebcamConfig, config.DeviceConfig, config.FPSConfig, config.ConsoleViewerConfig }
                .OfType<INotifyPropertyChanged>();
        }

        private void Config_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A replaced section gets the watcher moved to it.
            if (ReferenceEquals(sender, _watchedConfig))
            {
                // Running WatchConfig again on the same instance unhooks and then hooks whichever
                // sections it now holds, so each current section ends up with one handler.
                WatchConfig(_watchedConfig);
            }
            if (isRestoringHotkey)
            {
                return;
            }
            // Every change uses the same key, so a burst of edits collapses into one save.
            delayExecuter.Execute(async () => await SaveConfig(), ConfigPropertyName);
        }

        /// <summary>
        /// Maps the app's language tags to the engine's languages; unknown tags give English.
        /// </summary>
        public static LanguageType ConvertLanguageType(string tag)
        {
            // The comparison is exact and case-sensitive: "zh-CN" falls to the default and gives
            // English.
            switch (tag)
            {
                case "zh-cn":
                    return LanguageType.zh_CN;
                case "zh-cht":
                    return LanguageType.zh_TW;
                case "fr":
                    return LanguageType.fr;
                case "de":
                    return LanguageType.de;
                case "ko":
                    return LanguageType.ko;
                case "ja":
                    return LanguageType.ja;
                case "ru":
                    return LanguageType.ru;
                case "es":
                    return LanguageType.es;
                case "pt":
                    return LanguageType.pt_BR;
                default:
                    return LanguageType.en;
            }
        }

        /// <summary>
        /// A hotkey of the old config is the text its hotkey box showed, e.g. "Ctrl + Shift + C"
        /// (empty for none); gives the new "modifiers+virtual-key" form (e.g. "6+67"), "0" for
        /// none. An unknown modifier or key throws.
        /// </summary>
        private string TransformHotKeyFromOldConfig(dynamic oldHotkey)
        {
            string text = (string)oldHotkey;
            if (string.IsNullOrWhiteSpace(text))
            {
                return "0";
            }
            // For example, "Ctrl + Shift + C" splits into Ctrl, Shift and C. Control (2) and Shift
            // (4) combine to 6, and C becomes virtual key 67.
            var parts = text.Split('+').Select(m => m.Trim()).ToArray();
            ModifierKeys modifiers = ModifierKeys.None;
            // Every part but the last is a modifier. A single part such as "F5" has none and gives
            // "0+116".
            foreach (var part in parts.Take(parts.Length - 1))
            {
                switch (part)
                {
                    case "Ctrl":
                        modifiers |= ModifierKeys.Control;
                        break;
                    case "Alt":
                        modifiers |= ModifierKeys.Alt;
                        break;
                    case "Shift":
                        modifiers |= ModifierKeys.Shift;
                        break;
                    case "Win":
                        modifiers |= ModifierKeys.Windows;
                        break;
                    default:
                        throw new FormatException($"Unknown modifier in hotkey {text}");
                }
            }
            // The invariant conversion reads the key name independently of the UI culture.
            var key = (Key)_keyConverter.ConvertFromInvariantString(parts[parts.Length - 1]);
            return string.Format(CultureInfo.InvariantCulture, "{0}+{1}", (int)modifiers, KeyInterop.VirtualKeyFromKey(key));
        }

        /// <summary>
        /// Check of the hotkey boxes (tag = the ShortcutKeyConfig property the box edits): a hotkey
        /// another gamecaster hotkey already uses is refused with a message. Empty or "0" (none)
        /// and the box's own value are accepted.
        /// </summary>
        public Tuple<bool, string> CheckHotkey(object hotkey, string tag)
        {
            string value = hotkey != null ? hotkey.ToString() : null;
            // With no config loaded there is nothing to clash with, so the value is accepted.
            if (string.IsNullOrEmpty(value) || value == "0" || Config == null || Config.ShortcutKeyConfig == null)
            {
                return new Tuple<bool, string>(true, null);
            }
            var shortcutKeyConfig = Config.ShortcutKeyConfig;
            // Every string property whose name ends with "Hotkey" (any case) counts as a hotkey.
            // Its property name is the tag a box passes in.
            var hotkeyProperties = typeof(ShortcutKeyConfig).GetProperties()
                .Where(m => m.PropertyType == typeof(string) && m.Name.EndsWith("Hotkey", StringComparison.OrdinalIgnoreCase));
            foreach (var property in hotkeyProperties)
            {
                // The box's own property is skipped, so re-entering its current value isn't
                // refused.
                if (property.Name == tag)
                {
                    continue;
                }
                // Compares the stored form, for example "6+67". The converter below turns it back
                // into readable text for the message.
                if (value == (string)property.GetValue(shortcutKeyConfig))
                {
                    return new Tuple<bool, string>(false, string.Format(LanguageService.GetText("Gamecaster_UsedInfo1"), hotKeyConverter.Convert(value)));
                }
            }
            return new Tuple<bool, string>(true, null);
        }

        private void SetOverlay(bool isShow)
        {
            // Expects a loaded config. Its caller in EnableGamecastAsync has already read Config.
            Config.CommonConfig.IsShowOverlay = isShow;
        }

        #endregion

        #region Handlers

        private void Resource_LanguageChanged(object sender, EventArgs e)
        {
            CurrentLanguage = LanguageService.Resource.CurrentLanguageTag;
            var type = ConvertLanguageType(CurrentLanguage);
            if (Config != null)
            {
                // Writing the config's language triggers the section watcher, and so a debounced
                // save.
                Config.CommonConfig.LanguageType = type;
            }
            // Not awaited; the engine update runs on without the handler waiting for it.
            GameCasterService?.SetLanguageTypeAsync(type);
        }

        private void RaiseOnProFunctionOcuppy(object e)
        {
            _activationService.RaiseOnProFunctionOcuppy(e);
        }

        private async void RaiseOnProStatusChanged(object e)
        {
            _activationService.RaiseOnProStatusChanged(e);
            // The event is passed on first, then IsPro is read again from the activation service.
            await UpdateProStatusAsync();
        }

        /// <summary>
        /// Mirrors a component download into the encoder list entry it belongs to.
        /// </summary>
        private void RaiseComponentDownlaodInfoChangedEvent(ComponentDownloadInfo info)
        {
            if (info == null || EncoderList == null)
            {
                return;
            }
            // Updates each entry whose encoder maps to the downloaded component. For example, an
            // X264 download updates the x264 entry.
            foreach (var encoder in EncoderList.Where(m => ConvertComponent(m.Encoder) == info.ComponentType))
            {
                encoder.CurrentProgress = info.DownloadProgress;
                // A status that is neither Downloading nor Success sets both flags false, leaving
                // the entry ready to be downloaded again.
                encoder.IsDownloading = info.Status == ComponentDownloadStatus.Downloading;
                encoder.IsReady = info.Status == ComponentDownloadStatus.Success;
            }
        }

        /// <summary>
        /// The engine re-reads the devices on the same notice; the capture card state is read
        /// after that has had time to finish.
        /// </summary>
        private void _systemManager_DeviceEventChanged(object sender, DeviceEvent e)
        {
            // Debounced under its own key, so a burst of device notices leads to one read.
            delayExecuter.Execute(() =>
            {
                UpdateVideoCaptureCard();
                RaiseDeviceChanged();
            }, VideoCardDevicePropertyName);
        }

        private void _systemManager_DefaultSpeakerDeviceChanged(object sender, EventArgs e)
        {
            // A speaker change needs no capture-card read, only the device-changed notice.
            RaiseDeviceChanged();
        }

        /// <summary>
        /// Publishes VideoCardDeviceChangedEvent when a capture card is plugged in or removed.
        /// </summary>
        private void UpdateVideoCaptureCard()
        {
            var cards = Config?.DeviceConfig?.VideoCaptureCards;
            VideoCardDevice = cards == null ? null : cards.FirstOrDefault();
            // The chosen card is kept while it is still plugged in. Otherwise the selection falls
            // back to the first card, or to null when none is present.
            if (VideoCaptureCard == null || cards == null || !cards.Contains(VideoCaptureCard))
            {
                VideoCaptureCard = VideoCardDevice;
            }
            var hasCard = VideoCardDevice != null;
            // Only a change in presence is published. For example, going from two cards to one
            // keeps hasCard true and publishes nothing.
            if (hasCard != HasVideoCaptureCard)
            {
                HasVideoCaptureCard = hasCard;
                EventService.GetEvent<VideoCardDeviceChangedEvent>().Publish(hasCard);
            }
        }

        #endregion
    }
}
