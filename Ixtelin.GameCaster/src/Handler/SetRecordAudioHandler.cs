/*
 * Turns system audio recording on or off and reapplies the speaker setup through the service.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetRecordAudioHandler : BaseHandler
    {
        public override string Command { get { return "SetRecordAudio"; } }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool isRecordAudio = false;

            if (!string.IsNullOrEmpty(json))
            {
                // Only "true" in any case turns recording on; " true" with spaces, any other text,
                // null or empty turns it off.
                isRecordAudio = bool.TrueString.ToLower() == json.ToLower();
            }

            FPSConfigManager.AllConfig.CommonConfig.RecordAudio = isRecordAudio;
            await FPSService.Instance.ApplySpeakerAsync();
            // Success is reported for every input.
            return new HandleResult(true, null);
        }

    }
}
