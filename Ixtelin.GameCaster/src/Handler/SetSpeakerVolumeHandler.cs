/*
 * Sets the speaker volume from an integer string and reapplies the speaker setup through the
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
    class SetSpeakerVolumeHandler : BaseHandler
    {
        public override string Command { get { return "SetSpeakerVolume"; } }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            int volume;
            // Input that is not an integer returns null before any change.
            if (!int.TryParse(json, out volume))
            {
                return null;
            }
            FPSConfigManager.AllConfig.CommonConfig.SpeakerVolume = volume;
            // Any new volume also switches audio recording on; SetRecordAudio with "false" turns
            // it off again.
            FPSConfigManager.AllConfig.CommonConfig.RecordAudio = true;
            await FPSService.Instance.ApplySpeakerAsync();
            return null;
        }
    }
}
