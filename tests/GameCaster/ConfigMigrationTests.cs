using Ixtelin.GameCaster.Common.Capture;
using Xunit;

namespace MelraZo.Tests.Gamecaster
{
    /// <summary>
    /// The previous version's settings (XML whose FPSConfig element holds the settings as JSON)
    /// become the new config; a migration that fails anywhere gives no config at all.
    /// </summary>
    public class ConfigMigrationTests
    {
        private const string OldFpsConfig = @"{
  ""CommonConfig"": { ""AllowGameSwitching"": true, ""BRBImagePath"": ""brb.png"", ""IsEnableGamecast"": false, ""IsShowBRB"": false, ""IsShowOverlay"": false, ""WaterMarkImagePath"": ""logo.png"" },
  ""CaptureConfig"": { ""SaveDirectory"": ""D:\\Captures"", ""VideoCaptureConfig"": { ""EncoderName"": ""nvenc"", ""FPS"": 60, ""Quality"": 2, ""UseAutomaticSetting"": false, ""VideoResolution"": 5 } },
  ""ShortcutKeyConfig"": { ""ScreenshotHotkey"": """", ""MuteMicHotkey"": ""  "" },
  ""StreamingConfig"": { ""ChatColor"": { ""TextColor"": ""#000000"", ""NameColor"": ""#FF0000"" }, ""Delay"": 15, ""EncoderName"": ""no-such-encoder"", ""IsDelay"": true, ""SaveCopyToLocal"": false, ""StreamingQuality"": 1, ""UseAutomaticSetting"": false, ""VideoResolution"": 4, ""FPS"": 60 }
}";

        private static string OldConfig(string fpsConfig)
        {
            return "<Config><FPSConfig>" + System.Security.SecurityElement.Escape(fpsConfig) + "</FPSConfig></Config>";
        }

        [Fact]
        public void OldConfigBecomesNewConfig()
        {
            var module = GamecasterTestEnvironment.CreateModule();

            var config = module.ConvertOldConfig(OldConfig(OldFpsConfig));

            Assert.NotNull(config);
            Assert.True(config.CommonConfig.AllowGameSwitching);
            Assert.False(config.CommonConfig.IsEnableGamecast);
            Assert.Equal("brb.png", config.CommonConfig.BRBImagePath);
            Assert.Equal("D:\\Captures", config.CommonConfig.CaptureFileSaveDirectory);
            // An empty old hotkey, or one the old config doesn't name, is none ("0"), not the
            // default. (Key names go through WPF's KeyConverter, which Mono lacks: not run here.)
            Assert.Equal("0", config.ShortcutKeyConfig.ScreenshotHotkey);
            Assert.Equal("0", config.ShortcutKeyConfig.MuteMicHotkey);
            Assert.Equal("0", config.ShortcutKeyConfig.StartStopStreamHotkey);
            Assert.Equal("#FF0000", config.StreamingConfig.ChatColor.NameColor);
            Assert.Equal(15, config.StreamingConfig.Delay);
            Assert.Equal(Quality.High, config.StreamingConfig.StreamingQuality);
            Assert.Equal(Resolution.Resolution1080p, config.VideoCaptureConfig.VideoResolution);
            // A known encoder name is taken, an unknown one keeps the default.
            Assert.Equal(Encoder.nvenc, config.VideoCaptureConfig.Encoder);
            Assert.Equal(new Ixtelin.GameCaster.Common.Configs.StreamingConfig().Encoder, config.StreamingConfig.Encoder);
        }

        [Theory]
        [InlineData("")]
        [InlineData("<Config><FPSConfig>")]
        public void BadOldConfigGivesNoConfig(string oldConfig)
        {
            var module = GamecasterTestEnvironment.CreateModule();

            Assert.Null(module.ConvertOldConfig(oldConfig));
        }
    }
}
