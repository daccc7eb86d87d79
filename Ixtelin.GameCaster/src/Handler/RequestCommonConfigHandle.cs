/*
 * Asks InGameProxy to send the common configuration and returns a success result with a null
 * payload. The pid and the payload are unused.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class RequestCommonConfigHandle:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "RequestCommonConfig";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            await InGameProxy.Instance.SendCommonConfigChanged();
            return new Models.HandleResult(true, null);
        }
    }
}
