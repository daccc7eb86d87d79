using MelraZo.Common.Common;
using MelraZo.Interfaces.Deals.Interfaces;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to the MessageBox.
    /// </summary>
    public interface IJsMessageBox
    {
        /// <summary>
        /// Shows a message box.
        /// </summary>
        /// <param name="args">Json string representing message box information.</param>
        void Show(string args);

        /// <summary>
        /// Shows a message box for asking a confirmation.
        /// </summary>
        /// <param name="args">Json string representing message box information.</param>
        void Confirm(string args);
    }
}
