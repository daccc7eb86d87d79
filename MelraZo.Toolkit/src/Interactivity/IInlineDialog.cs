using System;
using System.Windows;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// A dialog shown inside the main window (IInlineDialogSupport) instead of in a window of its
    /// own.
    /// </summary>
    public interface IInlineDialog
    {
        object Content { get; set; }

        InlineDialogStyles DialogStyle { get; set; }

        event EventHandler Closed;

        void Show();

        void Close();

        void SetContentSize(Size size);
    }
}
