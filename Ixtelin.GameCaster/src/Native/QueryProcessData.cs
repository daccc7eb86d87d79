/*
 * A packed Unicode struct that pairs a process id with fixed 260-character window-name and
 * executable-path buffers for native marshaling.
 */
using System.Runtime.InteropServices;

namespace Ixtelin.GameCaster.Native
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct QueryProcessData
    {
        public uint pid;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string wndName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string exePath;
    }
}
