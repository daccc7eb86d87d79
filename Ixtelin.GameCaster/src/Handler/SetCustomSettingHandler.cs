/*
 * Stores the request string as the custom setting in the common config, with no parsing or
 * validation, and returns null.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetCustomSettingHandler : BaseHandler
    {
        public override string Command { get { return "SetCustomSetting"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            FPSConfigManager.AllConfig.CommonConfig.CustomSetting = json;

            return null;
        }
    }
}
