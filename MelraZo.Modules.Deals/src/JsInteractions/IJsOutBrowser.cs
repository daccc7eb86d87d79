using MelraZo.Common.Logging;
using Newtonsoft.Json.Linq;
using MelraZo.Common.Common;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to the out browser.
    /// </summary>
    public interface IJsOutBrowser
    {
        /// <summary>
        /// Opens a url with the default outbrowser.
        /// </summary>
        void Open(string args);
    }
}
