/*
 * Sets the frame rate for recording or streaming from a JSON FPSParameter, picking the config by
 * the parameter's Type.
 */
using System;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetFPSHandler : BaseHandler
    {
        public override string Command { get { return "SetFPS"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            HandleResult result = null;

            var fPSParameter = JsonHelper.JsonDeserialize<FPSParameter>(json);
            if (fPSParameter == null)
                return result;

            // For example, Type Stream with FPS 60 stores 60 in the streaming config; a Type other
            // than Record or Stream stores nothing.
            switch (fPSParameter.Type)
            {
                case ActionType.Record:
                    FPSConfigManager.AllConfig.VideoCaptureConfig.FPS = fPSParameter.FPS;
                    break;
                case ActionType.Stream:
                    FPSConfigManager.AllConfig.StreamingConfig.FPS = fPSParameter.FPS;
                    break;
            }

            // Null is returned whether or not anything was stored.
            return result;
        }
    }
}
