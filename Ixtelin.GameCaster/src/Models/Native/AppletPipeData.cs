/*
 * Event codes plus a packed Unicode struct laid out for marshaling to native code. Field order,
 * packing and string buffer sizes together define the binary layout, so changing any of them
 * changes what the native side reads.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixtelin.GameCaster.Models.Native
{
    public enum eFPSEvent
    {
        SCREEN_CAPTURE = 0,
        SCREEN_CAPTURE_WINDOWED = 1,
        VIDEO_RECORD,
        VIDEO_RECORD_STOP,
        STREAMING,
        STREAMING_STOP,
        WINDOWED_REGION,
        FPS,
        WEBCAM,
        SET_SCREEN_CAPTURE_HOTKEY,
        SET_SCREEN_CAPTURE_WINDOWED,
        SET_VIDEO_RECORD_HOTKEY,
        SET_RECORD_AUDIO,
        SET_STREAMING_HOTKEY,

        /// <summary>
        /// Codes jump to 100 here. The members before are numbered 0 through 13 in order, so
        /// SET_STREAMING_HOTKEY is 13.
        /// </summary>
        JS_TO_CORTEX = 100,
        FPS_TO_CORTEX = 101,
        PID_AND_PATH = 102,
        GAME_DETACH = 103,
        NONE = 104
    }

    /// <summary>
    /// Pack = 1 removes padding, so pId starts at byte offset 1. The webcamWnd field is 4 or 8
    /// bytes depending on process bitness. Each ByValTStr field is a fixed inline buffer, and
    /// longer strings are truncated when marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct AppletPipeData
    {
        public byte protocol;
        public uint pId;
        public IntPtr webcamWnd ;
        public int x;
        public int y;
        public int width;
        public int height;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string picPath;

        public uint key;
        public int ctrl;
        public int alt;
        public int shift;

        [MarshalAs(UnmanagedType.I1)]
        public bool windowedFlag;
        [MarshalAs(UnmanagedType.I1)]
        public bool recordAudioFlag;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string type;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string setting;
    }
}
