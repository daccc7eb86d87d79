/*
 * Stores whether the watermark is shown, parsed from a "true"/"false" string, and returns null on
 * every path.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetIsShowWatermarkHandler : BaseHandler
    {
        public override string Command { get { return "SetIsShowWatermark"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            HandleResult result = null;

            bool isShow;
            // Any unparseable value, null and empty included, leaves the flag unchanged.
            if (!bool.TryParse(json, out isShow))
                return result;

            FPSConfigManager.AllConfig.CommonConfig.IsShowWatermark = isShow;
            return result;
        }
    }
}
