/*
 * Configuration section kinds: common, capture, shortcut, streaming, webcam and FPS.
 */
namespace Ixtelin.GameCaster.Models
{
    public enum ConfigType
    {
        Common,
        Capture,
        Shortcut,
        Streaming,
        Webcam,
        FPS
    }
}
