/*
 * Stores the streaming timeout in milliseconds from an integer string and returns null on every
 * path.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetStreamingTimeoutHandler : BaseHandler
    {
        public override string Command { get { return "SetStreamingTimeout"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            int milliseconds = 0;

            // A non-integer keeps the current timeout; zero or negative values are stored
            // unchecked.
            if (!int.TryParse(json, out milliseconds)) return null;

            FPSConfigManager.AllConfig.StreamingConfig.TimeoutMilliSeconds = milliseconds;
            return null;
        }
    }
}
