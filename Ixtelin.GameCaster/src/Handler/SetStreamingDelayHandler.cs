/*
 * Stores the streaming delay as a whole number parsed from the request string.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetStreamingDelayHandler : BaseHandler
    {
        public override string Command { get { return "SetStreamingDelay"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            int seconds;
            // Non-integers fail, while negative numbers such as "-5" parse and are stored as
            // given, since there is no range check.
            if (!int.TryParse(json, out seconds))
            {
                return new HandleResult(false, null);
            }

            FPSConfigManager.AllConfig.StreamingConfig.Delay = seconds;
            return new HandleResult(true, null);
        }
    }
}
