/*
 * Answers the activation-info command by awaiting FPSService.GetActivationInfo and wrapping
 * whatever it returns in a successful HandleResult. Neither pid nor the payload is read.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class GetActivationInfoHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "GetActivationInfo";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            var info = await FPSService.Instance.GetActivationInfo();
            // Success is set unconditionally, whatever info holds.
            return new Models.HandleResult(true, info);
        }
    }
}
