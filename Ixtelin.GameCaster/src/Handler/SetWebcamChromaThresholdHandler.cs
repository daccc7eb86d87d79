/*
 * Sets the webcam chroma key threshold from an integer string and has the service reapply the
 * webcam.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetWebcamChromaThresholdHandler : BaseHandler
    {
        public override string Command { get { return "SetWebcamChromaThreshold"; } }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            int chromaThreshold;
            // A non-integer returns null before any change or apply call; an integer is stored
            // with no range check.
            if (!int.TryParse(json, out chromaThreshold))
                return null;
            FPSConfigManager.AllConfig.WebcamConfig.ChromaThreshold = chromaThreshold;
            await FPSService.Instance.ApplyWebcamAsync();
            return null;
        }

    }
}
