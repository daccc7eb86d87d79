/*
 * Three screenshot modes, numbered 0 to 2 in declaration order.
 */
namespace Ixtelin.GameCaster.Common.Capture
{
    public enum ScreenshotMode
    {
        FullScreen,
        Windowed,
        ApplyWatermarkAndOverlay
    }
}
