/*
 * Stores whether a local copy is saved while streaming, from a "true"/"false" string.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetStreamingCopyToLocalHandler : BaseHandler
    {
        public override string Command { get { return "SetStreamingCopyToLocal"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            bool isEnable = false;

            // A parse failure returns a failed result; a stored value returns null rather than a
            // success result.
            if (!bool.TryParse(json, out isEnable))
            {
                return new HandleResult(false, null);
            }
            FPSConfigManager.AllConfig.StreamingConfig.SaveCopyToLocal = isEnable;

            return null;
        }
    }
}
