using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace MelraZo.Toolkit.Controls
{
    /// <summary>
    /// A Popup that stays above its own window only, not above every other program's window as a
    /// WPF popup does.
    /// </summary>
    public class NonTopmostPopup : Popup
    {
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOACTIVATE = 0x0010;

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);

            var source = Child == null ? null : PresentationSource.FromVisual(Child) as HwndSource;
            if (source != null)
            {
                SetWindowPos(source.Handle, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
            }
        }

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
    }
}
