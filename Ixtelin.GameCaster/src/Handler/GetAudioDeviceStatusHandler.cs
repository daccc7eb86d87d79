/*
 * Handles the audio-device status command by asking FPSService to request microphone and speaker
 * status. It then returns null, so no status travels back in the result itself.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class GetAudioDeviceStatusHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "GetAudioDeviceStatus";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            // The pid and the payload are not used here.
            await FPSService.Instance.RequestMicrophoneSpeakerStatus();
            return null;
        }
    }
}
