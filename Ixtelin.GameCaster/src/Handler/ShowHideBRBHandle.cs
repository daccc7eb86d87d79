/*
 * Handles "ShowHideBRB" by passing a boolean payload to FPSService.ShowHideBRBManual.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Models;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class ShowHideBRBHandle : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "ShowHideBRB";
            }
        }
        #endregion
        #region Method

        protected override HandleResult DoExecute(int pid, string json)
        {
            HandleResult ret = null;

            bool flag;
            // bool.TryParse accepts "true" or "false", case-insensitive. Any other payload returns
            // a failed HandleResult. A valid flag returns null, because ret is never assigned.
            if (!bool.TryParse(json, out flag))
                return new HandleResult(false, null);

            SingletonBase<FPSService>.Instance.ShowHideBRBManual(flag);
            return ret;
        }

        #endregion
    }
}
