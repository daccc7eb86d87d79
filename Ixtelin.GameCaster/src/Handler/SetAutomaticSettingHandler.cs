/*
 * Turns automatic settings on or off for recording or streaming. The payload is deserialized to
 * AutomaticSettingParameter, and its Type selects which config receives IsAutomatic.
 */
using System;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models.InGame;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetAutomaticSettingHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SetAutomaticSetting";
            }
        }
        protected override Models.HandleResult DoExecute(int pid, string json)
        {
            var parameter = JsonHelper.JsonDeserialize<AutomaticSettingParameter>(json);
            // A payload that does not deserialize returns null and changes nothing.
            if (parameter == null)
            {
                return null;
            }
            // Record writes VideoCaptureConfig and Stream writes StreamingConfig. Any other
            // ActionType changes nothing, and every path returns null.
            switch (parameter.Type) {
                case ActionType.Record:
                    FPSConfigManager.AllConfig.VideoCaptureConfig.UseAutomaticSetting = parameter.IsAutomatic;
                    break;
                case ActionType.Stream:
                    FPSConfigManager.AllConfig.StreamingConfig.UseAutomaticSetting = parameter.IsAutomatic;
                    break;
            }
           return null;
        }
    }
}
