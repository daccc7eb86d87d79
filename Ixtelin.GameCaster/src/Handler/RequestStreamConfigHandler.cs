/*
 * Asks InGameProxy to send the streaming configuration and returns null rather than a success
 * result. The pid and the payload are unused.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class RequestStreamConfigHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "RequestStreamConfig";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            await InGameProxy.Instance.SendStreamingConfigAsync();
            return null;
        }
    }
}
