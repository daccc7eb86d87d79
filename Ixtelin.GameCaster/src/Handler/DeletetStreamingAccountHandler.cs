/*
 * Handles the delete-streaming-account command. It removes the current streaming account through
 * FPSService, then resends the streaming configuration through InGameProxy, and returns null as
 * its result.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class DeletetStreamingAccountHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "DeletetStreamingAccount";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.DeleteCurrentStreamingAccountAsync();
            // This runs only after the delete has completed, so the two steps never overlap.
            await InGameProxy.Instance.SendStreamingConfigAsync();
            return null;
        }
    }
}
