/*
 * Sets the streaming frame rate from a plain integer string, and is marked Obsolete.
 */
using System;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Obsolete]
    [Export(typeof(IHandler))]
    class SetTwicthStreamingFPSHandler : BaseHandler
    {
        public override string Command { get { return "SetTwicthStreamingFPS"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            int fps;
            // Writes the same StreamingConfig.FPS that SetFPS writes for Type Stream, so whichever
            // command runs last wins.
            if (!int.TryParse(json, out fps))
            {
                return new HandleResult(false, null);
            }
            FPSConfigManager.AllConfig.StreamingConfig.FPS = fps;
            return new HandleResult(true, null);
        }
    }
}
