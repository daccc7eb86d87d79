/*
 * Declares P/Invoke entry points into kernel32, gdi32 and the capture engine's game-source
 * library.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixtelin.GameCaster.Native.NativeWrapper
{
    public static class Kernel32
    {
        public enum StandardDevice : int
        {
            /// <summary>
            /// -12 is the Win32 STD_ERROR_HANDLE value, so passing Error to SetStdHandle replaces
            /// the process's standard error handle.
            /// </summary>
            Error = -12,
        }

        /// <summary>
        /// With SetLastError set, callers can read the failure code through
        /// Marshal.GetLastWin32Error when this returns false.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetStdHandle(StandardDevice nStdHandle, IntPtr hHandle);

        [DllImport("kernel32.dll")]
        public static extern uint GetTickCount();
    }

    public static class GDI32
    {
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
    }

    /// <summary>
    /// The capture engine's native game-source library.
    /// </summary>
    public static class XSplitGameSource32Wrapper
    {
        [DllImport("XSplitGameSource32.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void XSplitGameSource_EnableCustomHook(bool enable);
    }
}
