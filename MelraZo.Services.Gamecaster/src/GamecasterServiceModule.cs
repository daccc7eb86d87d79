/*
 * Sets up the game capture and streaming service as a MEF-exported Prism module that adapts the
 * app's account, activation, component and config services for the capture SDK. The constructor
 * stores the injected services and builds the default logo and BRB image paths beside the entry
 * executable. It passes those paths to the config manager and subscribes to three pub-sub events.
 * InitializeEx does the real startup once the main window exists: it creates the SystemManager
 * with that window's handle and installs a default config. It then loads the saved config, or
 * converts an older one, and decides whether to enable gamecasting. The bindable fields below back
 * properties that raise change notifications through the matching name constants.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using MelraZo.Common.Events;
using MelraZo.Common.Modularity;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Toolkit;
using MelraZo.Toolkit.Converters;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.Toolkit.Language;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Logging;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Ixtelin.GameCasterEx;
using Ixtelin.GameCaster.GamecasterViewer;

namespace MelraZo.Services.Gamecaster
{
    [Export]
    [ModuleExport(typeof(GamecasterServiceModule))]
    public partial class GamecasterServiceModule : BindableBase, IMelraZoModule
    {
        /// <summary>
        /// The constructor casts this to ConfigManagerForSDK, so the injected implementation must
        /// be that type or the `as` cast yields null and the Initialize call throws.
        /// </summary>
        private IConfigManager _configManager;
        private SystemManager _systemManager;
        private ActivationInfoServiceForSDK _activationService;
        private GameManagerServiceForSDK _gameManager;

        /// <summary>
        /// MEF sets field imports only after the importing constructor returns, so this field is
        /// still null inside the constructor.
        /// </summary>
        [Import]
        private ShareServiceForSDK _shareServices;

        /// <summary>
        /// Keeps the unwrapped activation service alongside the SDK wrapper created from it in the
        /// constructor.
        /// </summary>
        private IActivationService _sourceActivationService;
        private IComponentService _componentService;
        private Stopwatch recordStopwatch;
        private Stopwatch streamStopWatch;
        private Timer timer;
        private KeyConverter _keyConverter = new KeyConverter();
        private HotKeyConverter hotKeyConverter = new HotKeyConverter();

        [ImportingConstructor]
        public GamecasterServiceModule(IAccountService accountService, IActivationService activationService, IComponentService componentService, IConfigManager configManager)
        {
            _componentService = componentService;
            _accountService = accountService;
            // Both default images are resolved under Images\Gamecaster next to the entry
            // executable, e.g. "<exe dir>\Images\Gamecaster\default_logo.png".
            var path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            DefaultLogo = path + "\\Images\\Gamecaster\\default_logo.png";
            DefaultBRB = path + "\\Images\\Gamecaster\\default_BRB.png";

            _sourceActivationService = activationService;
            _activationService = new ActivationInfoServiceForSDK(activationService);
            _configManager = configManager;
            (_configManager as ConfigManagerForSDK).Initialize(DefaultLogo, DefaultBRB);

            // BackgroundThread means these handlers run off the UI thread, so any UI-bound state
            // they change must be marshalled by the handlers themselves.
            EventService.GetEvent<ProFunctionOcuppyEvent>().Subscribe(RaiseOnProFunctionOcuppy, ThreadOption.BackgroundThread);
            EventService.GetEvent<ProStatusChangedEvent>().Subscribe(RaiseOnProStatusChanged, ThreadOption.BackgroundThread);
            EventService.GetEvent<ComponentDownlaodInfoChangedEvent>().Subscribe(RaiseComponentDownlaodInfoChangedEvent, ThreadOption.BackgroundThread);

            LogService.Info("Init GamecasterServiceModule");
        }

        public event EventHandler DeviceChanged;

        private void RaiseDeviceChanged()
        {
            // Copying the delegate to a local first means an unsubscribe on another thread between
            // the null check and the call cannot turn it into a null invocation.
            var handle = DeviceChanged;
            if (handle != null)
            {
                handle(this, new EventArgs());
            }
        }

        /// <summary>
        /// Does nothing; the service's startup work is in InitializeEx.
        /// </summary>
        public void Initialize()
        {

        }

        public void InitializeBeforeLogin()
        {
        }

        public async Task InitializeEx()
        {
            LanguageService.Resource.LanguageChanged += Resource_LanguageChanged;

            _systemManager = new SystemManager();
            _systemManager.DeviceEventChanged += _systemManager_DeviceEventChanged;
            _systemManager.DefaultSpeakerDeviceChanged += _systemManager_DefaultSpeakerDeviceChanged;

            // MainWindow must already be set, or the WindowInteropHelper constructor throws; if
            // its native window is not yet created, Handle is IntPtr.Zero.
            IntPtr handle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            _systemManager.Initlize(handle);

            // A default config, with gamecasting switched off, is installed first so Config is
            // never null while the saved config is being read.
            var config = await CreateDefaultConfig();
            var Config_result = config;
            Config = Config_result;
            Config.CommonConfig.IsEnableGamecast = false;

            // Only the disabled-config branch below clears this flag directly; the other two
            // branches go through EnableGamecastAsync instead.
            ServiceStatus.IsBusy = true;


            string oldConfig = null;
            var _localConfig = await _configManager.LoadConfigAsync();

            // With no saved config, the older config text is loaded and converted on a thread-pool
            // thread so the conversion does not block the caller.
            if (_localConfig == null)
            {
                oldConfig = await LoadOldConfig();
                _localConfig = await Task.Run(() => ConvertOldConfig(oldConfig));
            }

            // Still null means neither the saved nor the older config produced anything, so the
            // default config is persisted and gamecasting is enabled.
            if (_localConfig == null)
            {
                await SaveConfig();
                await EnableGamecastAsync(true);
            }
            else if (_localConfig.CommonConfig.IsEnableGamecast == false)
            {
                Config = _localConfig;
                SetOverlay(false);
                ServiceStatus.IsBusy = false;
            }
            else
            {
                Config = _localConfig;
                await EnableGamecastAsync(true);
            }
        }

        #region Binable Property

        /// <summary>
        /// Each constant holds the name passed with change notifications for the property its field
        /// backs, so bindings and code can refer to it without a literal.
        /// </summary>
        public const string CurrentLanguagePropertyName = "CurrentLanguage";
        private string _CurrentLanguage;

        public const string RecordEncoderPropertyName = "RecordEncoder";
        private EncoderObject _RecordEncoder;

        public const string StreamEncoderPropertyName = "StreamEncoder";
        private EncoderObject _StreamEncoder;
        
        public const string EncoderListPropertyName = "EncoderList";
        private ObservableCollection<EncoderObject> _EncoderList = new ObservableCollection<EncoderObject>();

        public const string IsProPropertyName = "IsPro";
        private bool _IsPro;

        public const string AccountOperationBusyPropertyName = "AccountOperationBusy";
        private bool _AccountOperationBusy;

        public const string VideoCaptureCardPropertyName = "VideoCaptureCard";
        private Webcam videoCaptureCard;

        public const string HasVideoCaptureCardPropertyName = "HasVideoCaptureCard";
        private bool hasVideoCaptureCard;


        public const string ConfigPropertyName = "Config";
        private AllConfig _config;

        public const string ServiceStatusPropertyName = "ServiceStatus";
        private ServiceStatus _ServiceStatus = new ServiceStatus();

        public const string VideoCardDevicePropertyName = "VideoCardDevice";
        private Webcam _VideoCardDevice;

        public const string CurrentGameNamePropertyName = "CurrentGameName";
        private string _CurrentGameName;

        public const string RecordingTimePropertyName = "RecordingTime";
        private TimeSpan _RecordingTime;

        public const string StreamingTimePropertyName = "StreamingTime";
        private TimeSpan _StreamingTime;

        public const string StreamingStatusPropertyName = "StreamingStatus";
        /// <summary>
        /// Initial values: streaming starts as Complete and recording as Stopped.
        /// </summary>
        private StreamingStatus _StreamingStatus = StreamingStatus.Complete;

        public const string RecordingStatusPropertyName = "RecordingStatus";
        private RecordingStatus _RecordingStatus = RecordingStatus.Stopped;

        public const string IsStopRecordingPropertyName = "IsStopRecording";
        private bool _IsStopRecording;

        public const string IsStopStreamingPropertyName = "IsStopStreaming";
        private bool _IsStopStreaming;

        #endregion


        #region Commands
        private DelayExecuter delayExecuter = new DelayExecuter(2000d);

        private DelegateCommand<EncoderObject> _RedownloadComponentCommand;
        private DelegateCommand _DeleteAccountCommand;
        private DelegateCommand _RestoreCommand;
        #endregion

        private bool isRestoringHotkey = false;

        private DelegateCommand<GamecasterEventTrigger?> _StopRecordCommand;
        private DelegateCommand<GamecasterEventTrigger?> _StopStreamCommand;

        private DelegateCommand<bool?> enableGameCasterCommand;


        private DelegateCommand<string> _OpenConsoViewerCommand;

        private DelegateCommand _BuyProCommand;

        private IInteractionRequestAware _systemNotificationItem;

        /// <summary>
        /// Stores the game focus state as last seen, so a later check can compare against it.
        /// </summary>
        private bool lastGameFocused;
    }
}
