/*
 * Sets the encoder for either recording or streaming from a JSON EncoderParameter, converting the
 * encoder name through the service's EncoderToEnum.
 */
using System;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetEncoderHandler : BaseHandler
    {
        public override string Command { get { return "SetEncoder"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            HandleResult result = null;

            var parameter = JsonHelper.JsonDeserialize<EncoderParameter>(json);
            if (parameter == null)
                return result;

            // The name is converted before the switch, so this runs even when Type matches neither
            // case.
            var encoder = FPSService.Instance.EncoderToEnum(parameter.EncoderName);
            // Record writes the video capture config and Stream the streaming config; any other
            // Type changes nothing.
            switch (parameter.Type)
            {
                case ActionType.Record:
                    FPSConfigManager.AllConfig.VideoCaptureConfig.Encoder = encoder;
                    break;
                case ActionType.Stream:
                    FPSConfigManager.AllConfig.StreamingConfig.Encoder = encoder;
                    break;
            }

            // Null is returned on every path, including failed deserialization.
            return result;
        }
    }
}
