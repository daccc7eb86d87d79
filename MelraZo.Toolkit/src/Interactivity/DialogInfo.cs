/*
 * A plain data holder with no logic, so that subscribers to the shown and closed events can tell
 * which dialog it was.
 */
using System.Windows;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// What DialogService showed: published with DialogShownEvent and DialogClosedEvent.
    /// </summary>
    public class DialogInfo
    {
        public string ContentContract { get; set; }

        public INotification Notification { get; set; }

        public bool IsInline { get; set; }

        /// <summary>
        /// WindowStartupLocation is a Window setting, while InlineDialogStyles is the type of the
        /// inline dialog's DialogStyle.
        /// </summary>
        public WindowStartupLocation StartupLocation { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }

        public InlineDialogStyles DialogStyle { get; set; }
    }
}
