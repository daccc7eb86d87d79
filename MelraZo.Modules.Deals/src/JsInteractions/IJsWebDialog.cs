using Newtonsoft.Json.Linq;
using MelraZo.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals.Interfaces;
using System.Windows;
using Ixtelin.Toolkit.Common;
using Ixtelin.Toolkit.Language;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to the Web Dialog.
    /// </summary>
    public interface IJsWebDialog
    {
        /// <summary>
        /// Shows a dialog with settings.
        /// </summary>
        void ShowSettings(string args);

        /// <summary>
        /// Shows the web dialog.
        /// </summary>
        void Show(string args);

        /// <summary>
        /// Sets the web dialog result.
        /// </summary>
        /// <param name="result">A json string result.</param>
        void SetResult(string result);

        /// <summary>
        /// Closes the web dialog.
        /// </summary>
        void Close(string result);

        /// <summary>
        /// Sets the size of the web dialog.
        /// </summary>
        void SetSize(string args);
    }
}
