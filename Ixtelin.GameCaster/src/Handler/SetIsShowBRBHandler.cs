/*
 * Shows or hides the BRB display by storing the flag and having the service apply it.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetIsShowBRBHandler : BaseHandler
    {
        public override string Command { get { return "SetIsShowBRB"; } }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool isShow;

            // bool.TryParse ignores case and surrounding spaces, so " True " parses; anything else
            // returns a failed result.
            if (!bool.TryParse(json, out isShow))
            {
                return new HandleResult(false, null);
            }
            FPSConfigManager.AllConfig.CommonConfig.IsShowBRB = isShow;
            await FPSService.Instance.ApplyBRBAsync();
            // The success flag mirrors the new state, so a completed hide returns false.
            return new HandleResult(isShow, null);
        }
    }
}
