/*
 * Gathers the application's settings sections into one observable object and builds the default
 * set. Most sections sit behind setters that ignore an assignment equal to the current section.
 * Otherwise the setter stores the new section and raises PropertyChanged with that section's name
 * constant. CreateDefaultConfig fills a fresh instance section by section, then calls
 * RestoreHotkeyConfig, which writes default hotkey strings into the shortcut section in place.
 * Whole-config equality is delegated to JsonHelper.PublicInstancePropertiesEqual, and == and !=
 * handle nulls before deferring to that Equals.
 */
using System;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.Serializer;
using System.Collections.Generic;


namespace Ixtelin.GameCaster.Common.Configs
{
    /// <summary>
    /// Every section field starts as a new default instance, so a freshly constructed AllConfig
    /// returns a non-null section until a caller assigns null.
    /// </summary>
    public class AllConfig : ObservableObjectBase
    {
        #region property CommonConfig
        public const string CommonConfigPropertyName = "CommonConfig";
        private CommonConfig _CommonConfig = new CommonConfig();

        public CommonConfig CommonConfig
        {
            get { return _CommonConfig; }
            set
            {
                // This uses CommonConfig's overloaded ==, which compares through JsonHelper rather
                // than by reference. Assigning a different instance whose properties equal the
                // current one therefore returns here: the old instance is kept and no
                // PropertyChanged is raised.
                if (_CommonConfig == value)
                {
                    return;
                }

                _CommonConfig = value;
                RaisePropertyChanged(CommonConfigPropertyName);
            }
        }
        #endregion
        #region property ScreenshotConfig
        public const string ScreenshotConfigPropertyName = "ScreenshotConfig";
        private ScreenshotConfig _ScreenshotConfig = new ScreenshotConfig();

        public ScreenshotConfig ScreenshotConfig
        {
            get { return _ScreenshotConfig; }
            set
            {
                if (_ScreenshotConfig == value)
                {
                    return;
                }

                _ScreenshotConfig = value;
                RaisePropertyChanged(ScreenshotConfigPropertyName);
            }
        }
        #endregion
        #region property VideoCaptureConfig
        public const string VideoCaptureConfigPropertyName = "VideoCaptureConfig";
        private VideoCaptureConfig _VideoCaptureConfig = new VideoCaptureConfig();

        public VideoCaptureConfig VideoCaptureConfig
        {
            get { return _VideoCaptureConfig; }
            set
            {
                if (_VideoCaptureConfig == value)
                {
                    return;
                }

                _VideoCaptureConfig = value;
                RaisePropertyChanged(VideoCaptureConfigPropertyName);
            }
        }
        #endregion
        #region property ShortcutKeyConfig
        public const string ShortcutKeyConfigPropertyName = "ShortcutKeyConfig";
        private ShortcutKeyConfig _ShortcutKeyConfig = new ShortcutKeyConfig();

        public ShortcutKeyConfig ShortcutKeyConfig
        {
            get { return _ShortcutKeyConfig; }
            set
            {
                if (_ShortcutKeyConfig == value)
                {
                    return;
                }

                _ShortcutKeyConfig = value;
                RaisePropertyChanged(ShortcutKeyConfigPropertyName);
            }
        }
        #endregion
        #region property StreamingConfig
        public const string StreamingConfigPropertyName = "StreamingConfig";
        private StreamingConfig _StreamingConfig = new StreamingConfig();

        public StreamingConfig StreamingConfig
        {
            get { return _StreamingConfig; }
            set
            {
                if (_StreamingConfig == value)
                {
                    return;
                }

                _StreamingConfig = value;
                RaisePropertyChanged(StreamingConfigPropertyName);
            }
        }
        #endregion
        /// <summary>
        /// These are plain auto-properties with no initializer. They are null on a new instance,
        /// CreateDefaultConfig leaves them null, and assigning them raises no PropertyChanged.
        /// </summary>
        public Dictionary<string, string> StreamingTitles { get; set; }

        public Dictionary<string, string> StreamingGames { get; set; }

        #region property WebcamConfig
        public const string WebcamConfigPropertyName = "WebcamConfig";
        private WebcamConfig _WebcamConfig = new WebcamConfig();

        public WebcamConfig WebcamConfig
        {
            get { return _WebcamConfig; }
            set
            {
                if (_WebcamConfig == value)
                {
                    return;
                }

                _WebcamConfig = value;
                RaisePropertyChanged(WebcamConfigPropertyName);
            }
        }
        #endregion
        #region property FPSConfig
        public const string FPSConfigPropertyName = "FPSConfig";
        private FPSConfig _FPSConfig = new FPSConfig();

        public FPSConfig FPSConfig
        {
            get { return _FPSConfig; }
            set
            {
                // FPSConfig also overloads == to compare by value, so an equal replacement is
                // ignored and the current instance stays in place.
                if (_FPSConfig == value)
                {
                    return;
                }

                _FPSConfig = value;
                RaisePropertyChanged(FPSConfigPropertyName);
            }
        }
        #endregion
        #region property DeviceConfig
        public const string DeviceConfigPropertyName = "DeviceConfig";
        /// <summary>
        /// CreateDefaultConfig never assigns this section, so a default configuration keeps the
        /// instance created here.
        /// </summary>
        private DeviceConfig _deviceConfig = new DeviceConfig();

        public DeviceConfig DeviceConfig
        {
            get { return _deviceConfig; }
            set
            {
                if (_deviceConfig == value)
                {
                    return;
                }
                _deviceConfig = value;
                RaisePropertyChanged(DeviceConfigPropertyName);
            }
        }
        #endregion

        /// <summary>
        /// Unlike the sections above, this property has no change notification. It starts as a new
        /// ConsoleViewerConfig and is replaced by CreateDefaultConfig.
        /// </summary>
        public ConsoleViewerConfig ConsoleViewerConfig { get; set; } = new ConsoleViewerConfig();


        /// <summary>
        /// The null checks use the is-null pattern because == on two AllConfig operands would call
        /// this operator again and recurse. Two nulls are equal, exactly one null is unequal, and
        /// otherwise Equals decides.
        /// </summary>
        public static bool operator ==(AllConfig m1, AllConfig m2)
        {
            if (m1 is null && m2 is null)
            {
                return true;
            }
            else if ((m1 is null && m2 is not null) || (m1 is not null && m2 is null))
            {
                return false;
            }
            return m1.Equals(m2);
        }

        public static bool operator !=(AllConfig m1, AllConfig m2)
        {
            return !(m1 == m2);
        }

        /// <summary>
        /// The is test fails for both null and any non-AllConfig object, so both return false.
        /// Otherwise both instances go to JsonHelper.PublicInstancePropertiesEqual, which decides
        /// the result.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is AllConfig))
                return false;

            return JsonHelper.PublicInstancePropertiesEqual<AllConfig>(this, (AllConfig)obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Create default config, return the result AllConfig config
        /// </summary>
        /// <returns></returns>
        public static AllConfig CreateDefaultConfig()
        {
            // Starting from a new instance means anything not assigned below keeps its initial
            // value: DeviceConfig keeps its field instance, and StreamingTitles and StreamingGames
            // stay null.
            AllConfig config = new AllConfig();
            // The current user's Documents folder with "\Ixtelin" appended. It feeds
            // CaptureFileSaveDirectory below, which also derives the Screenshots and Videos
            // folders.
            string defaultPath = string.Format("{0}\\Ixtelin", Environment.GetFolderPath(Environment.SpecialFolder.Personal));

            // Each section is replaced through its property setter. That setter raises
            // PropertyChanged on the new config only when its equality check finds the new section
            // differs from the initial one.
            config.ScreenshotConfig = new ScreenshotConfig()
            {
                ImageType = ImageType.PNG,
                Mode = ScreenshotMode.FullScreen,
            };

            config.VideoCaptureConfig = new VideoCaptureConfig()
            {
                FPS = 30,
                VideoResolution = Resolution.Original,
                UseAutomaticSetting = true,
            };

            config.ShortcutKeyConfig = new ShortcutKeyConfig();

            config.StreamingConfig = new StreamingConfig()
            {
                SaveCopyToLocal = true,
                FPS = 30,
                ChatColor = new ChatColor()
                {
                    NameColor = "#00FF00",
                    TextColor = "#FFFFFF",
                },
                VideoResolution = Resolution.Resolution720p,
                StreamingQuality = Quality.Standard,
                UseAutomaticSetting = true
            };

            config.WebcamConfig = new WebcamConfig()
            {
                Transparency = 255,
                IsChromakeyEnablePro = false,
                IsChromakeyEnable = false,
                IsEnable = false,
                ChromakeyPrimaryColor = PrimaryColor.Green,
                SelectedWebcamIndex = 0,
            };

            // Setting CaptureFileSaveDirectory here also fills ScreenShotSaveDir and VideoSaveDir.
            // For example, a Documents folder of C:\Docs gives C:\Docs\Ixtelin\Screenshots and
            // C:\Docs\Ixtelin\Videos. Properties not listed, such as Theme, LanguageType and the
            // image paths, stay at their type defaults.
            config.CommonConfig = new CommonConfig()
            {
                RecordAudio = true,
                RecordMic = false,
                IsEnableGamecast = true,
                IsShowBRB = true,
                IsShowBRBPro = true,
                IsShowWatermark = false,
                IsShowOverlay = true,
                MicVolume = 100,
                SpeakerVolume = 100,
                AllowGameSwitching = false,
                OnlyCaptureGame = true,
                CaptureFileSaveDirectory = defaultPath,
            };

            config.FPSConfig = new FPSConfig()
            {
                IsShowFPS = true
            };

            config.ConsoleViewerConfig = new ConsoleViewerConfig()
            {
                SendAudioToStreamOnly = false,
                KeepAspectRatio = true,
            };

            // This call must come after ShortcutKeyConfig is assigned above. It writes into
            // whatever instance the property holds at that moment, so calling it earlier would set
            // hotkeys on an object that is then replaced.
            RestoreHotkeyConfig(config);
            return config;
        }

        /// <summary>
        /// Restore hotkey config into default
        /// </summary>
        /// <param name="config"></param>
        public static void RestoreHotkeyConfig(AllConfig config)
        {
            config.ShortcutKeyConfig.ClickableOverlayHotkey = "2+9";
            config.ShortcutKeyConfig.MuteMicHotkey = "0";
            config.ShortcutKeyConfig.MuteSystemAudioHotkey = "0";
            config.ShortcutKeyConfig.PushToTalkHotkey = "0";
            config.ShortcutKeyConfig.ScreenshotHotkey = "6+67";
            config.ShortcutKeyConfig.ShowHideAnnotationHotkey = "0";
            config.ShortcutKeyConfig.ShowHideBRBHotkey = "0";
            config.ShortcutKeyConfig.ShowHideFpsHotkey = "6+70";
            config.ShortcutKeyConfig.ShowHideOverlayHotkey = "2+192";
            config.ShortcutKeyConfig.ShowHideTwitchChatHotkey = "0";
            config.ShortcutKeyConfig.ShowHideTwitchCommercialHotkey = "0";
            config.ShortcutKeyConfig.ShowHideWebcamHotkey = "0";
            config.ShortcutKeyConfig.StartStopStreamHotkey = "6+83";
            config.ShortcutKeyConfig.VideoCaptureHotKey = "6+86";
        }
    }
}
