/*
 * Sets video quality for recording or streaming from a JSON QualityParameter.
 */
using System;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetQualityHandler : BaseHandler
    {
        public override string Command { get { return "SetQuality"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            HandleResult result = null;

            // The Quality value is copied as given, with no range check.
            var qualityParameter = JsonHelper.JsonDeserialize<QualityParameter>(json);
            if (qualityParameter == null)
                return result;

            // Record writes VideoCaptureConfig.Quality while Stream writes
            // StreamingConfig.StreamingQuality, a differently named property; other Type values
            // write nothing.
            switch (qualityParameter.Type)
            {
                case ActionType.Record:
                    FPSConfigManager.AllConfig.VideoCaptureConfig.Quality = qualityParameter.Quality;
                    break;
                case ActionType.Stream:
                    FPSConfigManager.AllConfig.StreamingConfig.StreamingQuality = qualityParameter.Quality;
                    break;
            }

            // Null is returned on every path, including failed deserialization.
            return result;
        }
    }
}
