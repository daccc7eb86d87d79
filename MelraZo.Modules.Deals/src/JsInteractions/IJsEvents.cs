using MelraZo.Common.Logging;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using Newtonsoft.Json.Linq;
using Ixtelin.Toolkit.Common;
using MelraZo.Interfaces.Account.Model;

namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provider Javascript access for open game source action
    /// </summary>
    public interface IJsEvents
    {
        /// <summary>
        /// Called by the page's script to open a game source; args is passed as a string.
        /// </summary>
        void OpenGameSource(string args);
    }
}
