using MelraZo.Common.Logging;
using Ixtelin.Toolkit.Common;
using System.Windows;
using Newtonsoft.Json.Linq;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to the clipboard.
    /// </summary>
    public interface IJsClipboard
    {
        /// <summary>
        /// Sets the text that is currently on the clipboard.
        /// </summary>
        /// <param name="args">Json string representing clipboard text.</param>
        void Set(string args);
    }
}
