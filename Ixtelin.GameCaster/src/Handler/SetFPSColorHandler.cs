/*
 * Saves the request string, unparsed, as the FPS counter color.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetFPSColorHandler : BaseHandler
    {
        public override string Command { get { return "SetFPSColor"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            HandleResult result = null;
            // Null or empty input leaves the current color untouched; every path returns null.
            if (string.IsNullOrEmpty(json))
                return result;

            FPSConfigManager.AllConfig.FPSConfig.Color = json;
            return result;
        }
    }
}
