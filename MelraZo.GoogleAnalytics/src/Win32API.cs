/*
 * Declares the User32 and GDI32 calls to get, query and release a window's device context, where
 * each GetDC handle is later given to ReleaseDC.
 */
using Ixtelin.GoogleAnalytics.Core.Parameters;
using System.Runtime.InteropServices;

namespace MelraZo.GoogleAnalytics
{
    class Win32API
    {
        [DllImport("User32.dll")]
        internal static extern System.IntPtr GetDC(System.IntPtr hwnd);

        [DllImport("User32.dll")]
        internal static extern int ReleaseDC(System.IntPtr hwnd, System.IntPtr dc);

        [DllImport("gdi32.dll")]
        internal static extern int GetDeviceCaps(System.IntPtr hdc, int nIndex);
    }
}
