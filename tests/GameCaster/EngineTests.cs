/*
 * Exercises the FPSService singleton and its static FPSConfigManager with no capture engine
 * running. The tests cover config equality across a JSON round trip, default and free-user config
 * loading, overlay command dispatch through HandleCommandAsync, screenshot folder creation, and
 * load and save through an injected IConfigManager. Each test that touches the singleton first
 * rewires its interfaces through Init, because state carries over between tests. The GameCaster
 * collection keeps these tests from running in parallel.
 */
using System.IO;
using System.Linq;
using Ixtelin.GameCaster;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using MelraZo.Services.Gamecaster;
using Xunit;

namespace MelraZo.Tests.GameCaster
{
    [Collection("GameCaster")]
    public class EngineTests
    {
        /// <summary>
        /// Passes only the config manager and the activation service, with null for the other seven
        /// interfaces. A null configManager suits tests that set the config through InitlizeConfig
        /// instead.
        /// </summary>
        private static void Init(FakeActivation activation, FakeConfigManager configManager = null)
        {
            FPSService.Instance.InitInterface(configManager, activation, null, null, null, null, null, null, null);
        }

        [Fact]
        public void ConfigSurvivesAJsonRoundTripAndComparesByValue()
        {
            var config = AllConfig.CreateDefaultConfig();
            config.CommonConfig.MicVolume = 37;
            config.CommonConfig.CustomSetting = "a";
            config.VideoCaptureConfig.Encoder = Encoder.nvenc;
            config.StreamingConfig.CurrentStreamingAccount = new StreamingAccount() { Name = "caster", Platform = StreamingPlatform.Hitbox };

            var copy = JsonHelper.JsonDeserialize<AllConfig>(JsonHelper.JsonSerialize(config));

            Assert.True(copy.CommonConfig == config.CommonConfig);
            Assert.True(copy.VideoCaptureConfig == config.VideoCaptureConfig);
            Assert.Equal(config.StreamingConfig.CurrentStreamingAccount, copy.StreamingConfig.CurrentStreamingAccount);
            // A different CustomSetting still leaves the two CommonConfigs equal, but a different
            // MicVolume does not, so == compares MicVolume and not CustomSetting.
            copy.CommonConfig.CustomSetting = "b";
            Assert.True(copy.CommonConfig == config.CommonConfig);
            copy.CommonConfig.MicVolume = 38;
            Assert.False(copy.CommonConfig == config.CommonConfig);
        }

        [Fact]
        public void MissingConfigGetsDefaultsAndAStoredOneLosesGoneImagePathsAndProOnlySettings()
        {
            Init(new FakeActivation());
            FPSConfigManager.DefaultBRBPath = "default_BRB.png";
            FPSConfigManager.DefaultWatermarkPath = "default_logo.png";

            // With null, InitlizeConfig builds a full default config, including the sub-configs
            // and a capture folder ending in \Ixtelin.
            FPSConfigManager.InitlizeConfig(null);
            Assert.NotNull(FPSConfigManager.AllConfig.ConsoleViewerConfig);
            Assert.NotNull(FPSConfigManager.AllConfig.CommonConfig.WatermarkPosition);
            Assert.EndsWith("\\Ixtelin", FPSConfigManager.AllConfig.CommonConfig.CaptureFileSaveDirectory);

            var stored = AllConfig.CreateDefaultConfig();
            stored.CommonConfig.BRBImagePath = "/no/such/brb.png";
            // Pro-only settings, which a free user does not keep.
            stored.CommonConfig.IsShowWatermark = true;
            stored.StreamingConfig.Encoder = Encoder.HEVC;
            stored.WebcamConfig.IsChromakeyEnable = true;
            // The BRB path names no file, so it falls back to DefaultBRBPath. FakeActivation
            // returns an empty ActivationData, and the asserts below show it counts as free:
            // watermark, HEVC and chroma key are reset.
            FPSConfigManager.InitlizeConfig(stored);

            var config = FPSConfigManager.AllConfig;
            Assert.Equal("default_BRB.png", config.CommonConfig.BRBImagePath);
            Assert.False(config.CommonConfig.IsShowWatermark);
            Assert.Equal(Encoder.H264, config.StreamingConfig.Encoder);
            Assert.False(config.WebcamConfig.IsChromakeyEnable);
        }

        [Fact]
        public void OverlayCommandGoesToTheHandlerWithThatCommandAndItsResultComesBack()
        {
            Init(new FakeActivation());
            FPSConfigManager.InitlizeConfig(AllConfig.CreateDefaultConfig());

            // Commands are routed by name. The argument "true" parses to a bool, "yes" fails to
            // parse, and an unknown name gives null rather than a failed result.
            var shown = FPSService.Instance.HandleCommandAsync(1, "SetIsShowFPS", "true").Result;
            Assert.True(shown.IsSuccess);
            Assert.True(FPSConfigManager.AllConfig.FPSConfig.IsShowFPS);

            Assert.False(FPSService.Instance.HandleCommandAsync(1, "SetIsShowFPS", "yes").Result.IsSuccess);
            // RequestFPSConfig hands back the live FPSConfig instance, not a copy.
            Assert.Same(FPSConfigManager.AllConfig.FPSConfig, FPSService.Instance.HandleCommandAsync(1, "RequestFPSConfig", null).Result.Data);
            Assert.Null(FPSService.Instance.HandleCommandAsync(1, "NoSuchCommand", null).Result);
        }

        [Fact]
        public void ScreenshotsOfAGameGoIntoTheFolderItsMediaListReads()
        {
            var root = Path.Combine(Path.GetTempPath(), "MelraZoTest_Screenshots_" + System.Guid.NewGuid().ToString("N"));
            Init(new FakeActivation());
            FPSConfigManager.InitlizeConfig(AllConfig.CreateDefaultConfig());
            FPSConfigManager.AllConfig.CommonConfig.CaptureFileSaveDirectory = root;
            try
            {
                // No engine runs here, so no picture is taken; the game's folder is made first.
                FPSService.Instance.CaptureImageAsync(new XsplitGame() { wndname = "A/B", pid = "1", handle = "1" }, TriggerType.Hotkey).Wait();

                // The expected path cleans "A/B" with the same
                // GameCasterService.RemoveInvalidChars the media list uses, so capture and listing
                // agree on the folder.
                Assert.True(Directory.Exists(Path.Combine(root, "Screenshots", GameCasterService.RemoveInvalidChars("A/B"))));
            }
            finally
            {
                // Deleted recursively, because the capture call created Screenshots and a game
                // folder under root.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void SettingsAreLoadedFromAndSavedThroughTheHostsConfigManager()
        {
            var stored = AllConfig.CreateDefaultConfig();
            stored.CommonConfig.MicVolume = 42;
            var configManager = new FakeConfigManager() { Stored = stored };
            Init(new FakeActivation(), configManager);
            try
            {
                // InitModule loads the config through FakeConfigManager.LoadConfigAsync, so the
                // stored MicVolume of 42 becomes current.
                FPSService.Instance.InitModule().Wait();
                Assert.Equal(42, FPSConfigManager.AllConfig.CommonConfig.MicVolume);

                Assert.True(FPSService.Instance.HandleCommandAsync(1, "SaveAllConfigToFile", null).Result.IsSuccess);
                // Gives the save, which may finish after the command returns, 200 ms to reach
                // FakeConfigManager.
                System.Threading.Thread.Sleep(200);
                ConfigCarrier saved;
                // Reads under the same lock SaveConfigAsync writes under. Only the last AllConfig
                // carrier is taken, since other config types may be saved too.
                lock (configManager.Saved) saved = configManager.Saved.LastOrDefault(m => m.ConfigTypeName == "AllConfig");
                Assert.NotNull(saved);
                Assert.Equal(42, ((AllConfig)saved.Config).CommonConfig.MicVolume);
            }
            finally
            {
                // Runs the engine's cleanup even when an assert fails, because InitModule was
                // called on the shared singleton.
                FPSService.Instance.CleanupAsync().Wait();
            }
        }
    }
}
