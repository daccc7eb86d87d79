/*
 * Stores whether the overlay is shown, parsed from a "true"/"false" string, and returns null in
 * every case.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetIsShowOverlayHandler : BaseHandler
    {
        public override string Command { get { return "SetIsShowOverlay"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            bool isShow;
            // On a parse failure the current flag stays as it was.
            if (!bool.TryParse(json, out isShow))
            {
                return null;
            }
            FPSConfigManager.AllConfig.CommonConfig.IsShowOverlay = isShow;

            return null;
        }
    }
}
