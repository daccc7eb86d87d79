/*
 * Sets video resolution for recording or streaming from a JSON ResolutionParameter.
 */
using System;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetResolutionHandler : BaseHandler
    {
        public override string Command { get { return "SetResolution"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            HandleResult result = null;

            var resolutionParameter = JsonHelper.JsonDeserialize<ResolutionParameter>(json);
            if (resolutionParameter == null)
                return result;

            // Record stores the Resolution in the video capture config and Stream in the streaming
            // config; the value is copied without checks, and other Type values leave both configs
            // alone.
            switch (resolutionParameter.Type)
            {
                case ActionType.Record:
                    FPSConfigManager.AllConfig.VideoCaptureConfig.VideoResolution = resolutionParameter.Resolution;
                    break;
                case ActionType.Stream:
                    FPSConfigManager.AllConfig.StreamingConfig.VideoResolution = resolutionParameter.Resolution;
                    break;
            }

            // Null is returned whether or not anything was stored.
            return result;
        }
    }
}
