/*
 * Lists selectable video encoder and codec names, numbered implicitly from openh264 as zero.
 */
using System.Text;

namespace Ixtelin.GameCaster.Common.Capture
{
    /// <summary>
    /// Video encoder choices.
    /// </summary>
    public enum Encoder
    {
        openh264,
        x264,
        nvenc,
        quicksync,
        vce,
        H264,
        HEVC
    }
}
