/*
 * Turns streaming delay on or off from a "true"/"false" string.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetStreamingIsDelayHandler : BaseHandler
    {
        public override string Command { get { return "SetStreamingIsDelay"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            bool isEnable = false;
            // Only a failed parse returns a result, marked failed; success returns null. The delay
            // amount itself is set by SetStreamingDelay.
            if (!bool.TryParse(json, out isEnable))
            {
                return new HandleResult(false, null);
            }

            FPSConfigManager.AllConfig.StreamingConfig.IsDelay = isEnable;
            return null;
        }
    }
}
