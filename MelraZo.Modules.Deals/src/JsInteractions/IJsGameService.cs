using MelraZo.Common.Common;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Deals.Interfaces;
using Newtonsoft.Json.Linq;


namespace MelraZo.Modules.Deals.JsInteractions
{
    /// <summary>
    /// Provides javascript access to games.
    /// </summary>
    public interface IJsGameService {
        /// <summary>
        /// Launch specified game.
        /// </summary>
        /// <param name="args">Json string that contains identity information.</param>
        void Launch(string args);
    }
}
