// Stand-in for Ixtelin.Common.Native.User32 of the maker's Ixtelin.Common library (user32.dll P/Invokes).
using System;
using System.Runtime.InteropServices;

namespace Ixtelin.Common.Native
{
    public static class User32
    {
        public static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam);
    }
}
