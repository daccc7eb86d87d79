/*
 * Turns push-to-talk on or off and reapplies the microphone setup through the service.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetIsPressToTalkHandler : BaseHandler
    {
        public override string Command { get { return "SetIsPressToTalk"; } }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool isPressToTalk;
            if (!bool.TryParse(json, out isPressToTalk))
            {
                return null;
            }
            FPSConfigManager.AllConfig.CommonConfig.IsPressToTalk = isPressToTalk;
            // Enabling push-to-talk clears RecordMic, the reverse of SetRecordingMicSound clearing
            // IsPressToTalk, so this handler never leaves both on; disabling it leaves RecordMic
            // as it was.
            if (isPressToTalk)
            {
                FPSConfigManager.AllConfig.CommonConfig.RecordMic = false;
            }
            // The config is changed before the apply call, so the call sees the new flags.
            await FPSService.Instance.ApplyMicrophoneAsync();
            return null;
        }
    }
}
