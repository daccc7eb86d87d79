/*
 * Turns microphone recording on or off without asking the service to reapply anything, and returns
 * null.
 */
using System;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetRecordingMicSoundHandler : BaseHandler
    {
        public override string Command { get { return "SetRecordingMicSound"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            bool recordMic = false;

            if (!string.IsNullOrEmpty(json))
            {
                // Only text equal to "true", ignoring case, turns it on; everything else turns it
                // off.
                recordMic = bool.TrueString.ToLower() == json.ToLower();
            }

            FPSConfigManager.AllConfig.CommonConfig.RecordMic = recordMic;
            // Turning mic recording on clears push-to-talk, so enabling it here ends push-to-talk
            // mode.
            if (recordMic)
            {
                FPSConfigManager.AllConfig.CommonConfig.IsPressToTalk = false;
            }

            return null;
        }

    }
}
