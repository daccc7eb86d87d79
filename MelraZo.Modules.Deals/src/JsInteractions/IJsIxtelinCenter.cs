using Newtonsoft.Json.Linq;
using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals.Interfaces;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides Javasctipt access to the Ixtelin Center panel.
    /// </summary>
    public interface IJsIxtelinCenter
    {
        /// <summary>
        /// Opens a url with the Ixtelin Center panel.
        /// </summary>
        void Open(string args);
    }
}
