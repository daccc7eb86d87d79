/*
 * A content control that raises Click after a left press and release on it. Pressing captures the
 * mouse, and releasing raises Click only while that capture is still held.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelraZo.Modules.Games.Controls
{
    /// <summary>
    ///     Represents a ContentControl which raise a Click event.
    /// </summary>
    public class ClickingSelectorItem : ContentControl
    {
        private readonly object _syncRoot = new object();

        public event EventHandler Click;

        private void RaiseClick()
        {
            EventHandler eh = Click;
            if (eh != null) eh(this, EventArgs.Empty);
        }

        #region Methods

        #region Overriden

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Capture keeps the button-up event routed to this control even if the pointer has
            // left it.
            CaptureMouse();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (IsMouseCaptured)
            {
                ReleaseMouseCapture();
                RaiseClick();
            }
        }

        #endregion

        #endregion
    }
}
