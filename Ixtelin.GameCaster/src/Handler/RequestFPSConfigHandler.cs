/*
 * Sends the FPS configuration through InGameProxy and also returns it directly.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class RequestFPSConfigHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "RequestFPSConfig";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            await InGameProxy.Instance.SendFPSConfigAsync();
            // The returned object is FPSConfigManager.AllConfig.FPSConfig as read after the send
            // completes.
            return new Models.HandleResult(true, FPSConfigManager.AllConfig.FPSConfig);
        }
    }
}
