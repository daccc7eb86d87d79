/*
 * Sets CommonConfig.AllowGameSwitching from a boolean payload. It runs synchronously through
 * DoExecute and returns null on every path.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetAllowGameSwitchingHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetAllowGameSwitching";
            }
        }
        protected override Models.HandleResult DoExecute(int pid, string json)
        {
            Models.HandleResult result = null;
            bool allow = false;
            // A payload other than "true" or "false", in any case, leaves the setting unchanged.
            if (!bool.TryParse(json, out allow))
            {
                return result;
            }
            FPSConfigManager.AllConfig.CommonConfig.AllowGameSwitching = allow;
            return result;
        }
    }
}
