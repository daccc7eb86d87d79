/*
 * Stores whether the FPS counter is shown, taken from a "true"/"false" string.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetIsShowFPSHandler : BaseHandler
    {
        public override string Command { get { return "SetIsShowFPS"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            bool isShow = false;

            // Unparseable input returns a failed result and leaves the flag alone; a stored value
            // returns success.
            if (!bool.TryParse(json, out isShow))
            {
                return new HandleResult(false, null);
            }
            FPSConfigManager.AllConfig.FPSConfig.IsShowFPS = isShow;
            return new HandleResult(true, null);
        }
    }
}
