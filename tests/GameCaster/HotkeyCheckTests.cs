using Ixtelin.GameCaster.Common.Configs;
using Xunit;

namespace MelraZo.Tests.Gamecaster
{
    /// <summary>
    /// The hotkey boxes refuse a hotkey another gamecaster hotkey already uses. The refusal's
    /// message names the hotkey through WPF's KeyConverter/KeyInterop, which Mono lacks, so only
    /// the accepted cases run here.
    /// </summary>
    public class HotkeyCheckTests
    {
        [Theory]
        [InlineData("6+67", "ScreenshotHotkey", true)]    // Ctrl+Shift+C: the box's own hotkey
        [InlineData("6+81", "VideoCaptureHotKey", true)]  // Ctrl+Shift+Q is free
        [InlineData("0", "VideoCaptureHotKey", true)]     // none
        public void OwnFreeOrNoHotkeyIsAccepted(string hotkey, string tag, bool isAllowed)
        {
            var module = GamecasterTestEnvironment.CreateModule();
            module.Config = AllConfig.CreateDefaultConfig();

            var result = module.CheckHotkey(hotkey, tag);

            Assert.Equal(isAllowed, result.Item1);
            Assert.Null(result.Item2);
        }
    }
}
