/*
 * Holds the application-wide settings object in static state and prepares it for use.
 * InitlizeConfig takes a loaded config or a default one and replaces every missing section with a
 * new instance. It then fills in image paths, the capture folder and the watermark rectangle, and
 * finally has CheckVIP strip features that need a pro activation. DefaultBRBPath and
 * DefaultWatermarkPath must be set before initialization, because it copies them in. GetAllConfig
 * serializes the whole object to JSON, which RaiseInGameSaveConfig hands to its subscribers, and
 * Cleanup swaps in a fresh default.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Stream;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster
{
    public class FPSConfigManager
    {
        /// <summary>
        /// Null until InitlizeConfig or Cleanup has run, and the members here dereference it
        /// without checks.
        /// </summary>
        public static AllConfig AllConfig { get; private set; }

        public static string DefaultBRBPath { get; set; }

        public static string DefaultWatermarkPath { get; set; }

        private static bool isDisposed = false;

        public static event EventHandler<StreamingConfig> StreamingConfigChanged;

        public static event EventHandler<WebcamConfig> WebcamConfigChanged;

        public static event EventHandler<ShortcutKeyConfig> ShortcutKeyConfigChanged;

        public static event EventHandler<CommonConfig> CommonConfigChanged;

        public static event EventHandler<FPSConfig> FPSConfigChanged;

        public static event EventHandler<string> InGameSaveConfig;

        public static void ModifyStreamingAccount(string name, StreamingPlatform platform, object info)
        {
            // Replaces the account with a new object instead of editing the current one, and
            // raises no change event.
            AllConfig.StreamingConfig.CurrentStreamingAccount = new StreamingAccount() { Name = name, Platform = platform, Info = info };
        }

        internal static Task DeleteCurrentStreamingAccount()
        {
            return Task.Run(() =>
            {
                AllConfig.StreamingConfig.CurrentStreamingAccount = null;

                return;
            });
        }

        /// <summary>
        /// Callers cannot await this, so its changes may apply after InitlizeConfig has returned,
        /// once the activation info arrives.
        /// </summary>
        internal static async void CheckVIP()
        {
            var ret = await FPSService.Instance.GetActivationInfo();
            // Without pro, chroma key is turned off and HEVC falls back to H264 for both streaming
            // and capture. IsChromakeyEnablePro is left untouched, so the user's pro-time choice
            // is still there if pro returns.
            if (ret.IsPro == false)
            {
                if (AllConfig.WebcamConfig.IsChromakeyEnable)
                {
                    AllConfig.WebcamConfig.IsChromakeyEnable = false;
                }

                AllConfig.CommonConfig.IsShowWatermark = false;

                if (AllConfig.StreamingConfig.Encoder == Common.Capture.Encoder.HEVC)
                {
                    AllConfig.StreamingConfig.Encoder = Common.Capture.Encoder.H264;
                }

                if (AllConfig.VideoCaptureConfig.Encoder == Common.Capture.Encoder.HEVC)
                {
                    AllConfig.VideoCaptureConfig.Encoder = Common.Capture.Encoder.H264;
                }
            }
            else
            {
                var webCamera = AllConfig.WebcamConfig;
                // The first pro run seeds the saved pro preference from the current setting, for
                // example null and true gives true, so nothing changes.
                if (webCamera.IsChromakeyEnablePro == null)
                {
                    webCamera.IsChromakeyEnablePro = webCamera.IsChromakeyEnable;
                }

                // Restores the chroma key from the saved pro preference whenever the two disagree,
                // such as after a non-pro run switched it off.
                if (webCamera.IsChromakeyEnable != webCamera.IsChromakeyEnablePro || webCamera.IsChromakeyEnablePro == null)
                {
                    AllConfig.WebcamConfig.IsChromakeyEnable = Convert.ToBoolean(webCamera.IsChromakeyEnablePro);
                }
            }
        }
        internal static Task InitlizeConfigAsync(AllConfig config)
        {
            return Task.Run(() =>
            {
                InitlizeConfig(config);
                return;
            });
        }

        internal static void InitlizeConfig(AllConfig config)
        {
            // The incoming object is used as it is, and a null one is replaced by a default
            // config.
            AllConfig = config;
            isDisposed = false;
            if (AllConfig == null || isDisposed)
            {
                AllConfig = AllConfig.CreateDefaultConfig();
            }
            isDisposed = false;
            // Each missing section gets a fresh instance so that later code can dereference it;
            // sections that were loaded are kept as they are.
            if (AllConfig.StreamingConfig == null)
            {
                AllConfig.StreamingConfig = new StreamingConfig();
            }

            if (AllConfig.WebcamConfig == null)
            {
                AllConfig.WebcamConfig = new WebcamConfig();
            }

            if (AllConfig.CommonConfig == null)
            {
                AllConfig.CommonConfig = new CommonConfig();
            }

            if (AllConfig.FPSConfig == null)
            {
                AllConfig.FPSConfig = new FPSConfig();
            }

            if (AllConfig.StreamingTitles == null)
            {
                AllConfig.StreamingTitles = new Dictionary<string, string>();
            }

            if (AllConfig.StreamingGames == null)
            {
                AllConfig.StreamingGames = new Dictionary<string, string>();
            }

            if (AllConfig.ConsoleViewerConfig == null)
            {
                AllConfig.ConsoleViewerConfig = new ConsoleViewerConfig();

            }

            // Empty image paths take the defaults here first. The File.Exists checks below then
            // send paths to files that no longer exist back to the same defaults.
            if (string.IsNullOrEmpty(AllConfig.CommonConfig.BRBImagePath))
            {
                AllConfig.CommonConfig.BRBImagePath = DefaultBRBPath;
            }

            if (string.IsNullOrEmpty(AllConfig.CommonConfig.WaterMarkImagePath))
            {
                AllConfig.CommonConfig.WaterMarkImagePath = DefaultWatermarkPath;
            }

            if (AllConfig.ShortcutKeyConfig == null)
            {
                AllConfig.ShortcutKeyConfig = new ShortcutKeyConfig();
            }

            // Self-assignments, which presumably run the property setters' side effects.
            AllConfig.ShortcutKeyConfig.ScreenshotHotkey = AllConfig.ShortcutKeyConfig.ScreenshotHotkey;
            AllConfig.ShortcutKeyConfig.VideoCaptureHotKey = AllConfig.ShortcutKeyConfig.VideoCaptureHotKey;

            if (!File.Exists(AllConfig.CommonConfig.WaterMarkImagePath))
            {
                AllConfig.CommonConfig.WaterMarkImagePath = DefaultWatermarkPath;
            }

            if (!File.Exists(AllConfig.CommonConfig.BRBImagePath))
            {
                AllConfig.CommonConfig.BRBImagePath = DefaultBRBPath;
            }

            if (string.IsNullOrEmpty(AllConfig.CommonConfig.CaptureFileSaveDirectory))
            {
                // The default capture folder is an Ixtelin subfolder of the user's Documents
                // folder, for example C:\Users\name\Documents\Ixtelin.
                AllConfig.CommonConfig.CaptureFileSaveDirectory = $"{ Environment.GetFolderPath(Environment.SpecialFolder.Personal)}\\Ixtelin";
            }

            // A missing watermark rectangle becomes all zeros.
            if (AllConfig.CommonConfig.WatermarkPosition == null)
            {
                AllConfig.CommonConfig.WatermarkPosition = new WatermarkPosition()
                {
                    StartX = 0,
                    StartY = 0,
                    EndX = 0,
                    EndY = 0,
                };
            }

            // This runs last because it reads the WebcamConfig, CommonConfig and StreamingConfig
            // sections ensured above.
            FPSConfigManager.CheckVIP();
        }

        /// <summary>
        /// The config is serialized only when someone is subscribed, and subscribers receive JSON
        /// text, not the object.
        /// </summary>
        internal static void RaiseInGameSaveConfig()
        {
            if (FPSConfigManager.InGameSaveConfig != null)
            {
                var config = FPSConfigManager.GetAllConfig();
                FPSConfigManager.InGameSaveConfig.Invoke(null, config);
            }
        }

        private static void RaiseStreamingConfigChanged()
        {
            // Copying the handler to a local first means an unsubscribe between the null check and
            // the call cannot cause a null invocation. The sender is null because the class is
            // static.
            EventHandler<StreamingConfig> change = StreamingConfigChanged;
            if (change != null)
            {
                var config = AllConfig.StreamingConfig;
                change.Invoke(null, config);
            }
        }


        private static void RaiseWebcamConfigChanged()
        {
            EventHandler<WebcamConfig> change = WebcamConfigChanged;
            if (change != null)
            {
                var config = AllConfig.WebcamConfig;
                change.Invoke(null, config);
            }
        }

        private static void RaiseFPSConfigChanged()
        {
            EventHandler<FPSConfig> change = FPSConfigChanged;
            if (change != null)
            {
                var config = AllConfig.FPSConfig;
                change.Invoke(null, config);
            }
        }

        private static void RaiseShortcutKeyConfigChanged()
        {
            EventHandler<ShortcutKeyConfig> change = ShortcutKeyConfigChanged;
            if (change != null)
            {
                var config = AllConfig.ShortcutKeyConfig;
                change.Invoke(null, config);
            }
        }


        private static void RaiseCommonConfigChanged()
        {
            EventHandler<CommonConfig> change = CommonConfigChanged;
            if (change != null)
            {
                var config = AllConfig.CommonConfig;
                change.Invoke(null, config);
            }
        }


        /// <summary>
        /// Returns null after DeleteCurrentStreamingAccount has run or when no account was ever
        /// chosen.
        /// </summary>
        internal static StreamingAccount GetSelectedStreamingAccount()
        {
            var config = AllConfig.StreamingConfig;
            return config.CurrentStreamingAccount;
        }

        public static string GetAllConfig()
        {
            var config = AllConfig;
            return JsonHelper.JsonSerialize(config);
        }

        /// <summary>
        /// Replaces the config with a default instead of null, so later reads do not fail. This
        /// default skips InitlizeConfig's fill-ins and the VIP check.
        /// </summary>
        internal static void Cleanup()
        {
            isDisposed = true;
            FPSConfigManager.AllConfig = AllConfig.CreateDefaultConfig();
        }
    }
}
