/*
 * Saves the request string, unparsed, as the FPS counter position.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetFPSPositionHandler : BaseHandler
    {
        public override string Command { get { return "SetFPSPosition"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            HandleResult result = null;
            // Null or empty input keeps the current position; every path returns null.
            if (string.IsNullOrEmpty(json))
                return result;

            FPSConfigManager.AllConfig.FPSConfig.Position = json;

            return result;
        }
    }
}
