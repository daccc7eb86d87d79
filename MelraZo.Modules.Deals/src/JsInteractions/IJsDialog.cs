using MelraZo.Toolkit.Interactivity;
using Newtonsoft.Json.Linq;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Deals.Interfaces;
using System.Windows;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to the Dialog.
    /// </summary>
    public interface IJsDialog
    {
        /// <summary>
        /// Shows a dialog with the specified url.
        /// </summary>
        void ShowDialog(string title, string url, Size size, bool isInline, InlineDialogStyles inlineDialogStyle);

        /// <summary>
        /// Sets the dialog result.
        /// </summary>
        /// <param name="result">A json string being set as the dialog result.</param>
        void SetResult(string result);

        /// <summary>
        /// Closes the dialog.
        /// </summary>
        void CloseDialog(string result);

        /// <summary>
        /// Sets the size of the dialog.
        /// </summary>
        void SetSize(Size size);
    }
}
