/*
 * Screenshot capture modes: full screen or windowed.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum ScreenshotCaptureModes
    {
        FullScreen,
        Windowed
    }
}
