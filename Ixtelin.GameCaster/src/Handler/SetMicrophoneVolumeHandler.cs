/*
 * Sets the microphone volume from an integer string and reapplies the microphone through the
 * service.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetMicrophoneVolumeHandler : BaseHandler
    {
        public override string Command { get { return "SetMicrophoneVolume"; } }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            int volume;
            // "50" gives 50, while "50.5", an empty string or a number beyond int range returns a
            // failed result; no range check is made.
            if (!int.TryParse(json, out volume))
            {
                return new HandleResult(false, null);
            }
            FPSConfigManager.AllConfig.CommonConfig.MicVolume = volume;
            // A volume change switches mic recording on unless push-to-talk is active, in which
            // case RecordMic is left as is.
            if (!FPSConfigManager.AllConfig.CommonConfig.IsPressToTalk)
            {
                FPSConfigManager.AllConfig.CommonConfig.RecordMic = true;
            }
            await FPSService.Instance.ApplyMicrophoneAsync();
            return null;
        }
    }
}
