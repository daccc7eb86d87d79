/*
 * Sends a chat message through the streaming wrapper of the selected account. The raw payload
 * string is the message text itself and is not decoded as JSON.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SendChatMessageHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SendChatMessage";
            }
        }
        protected override async Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            var platform = FPSService.Instance.GetSelectedAccountStreamingWrapper();
            // If there is no wrapper for the selected account, the command fails without sending
            // anything.
            if (platform == null)
            {
                return new Models.HandleResult(false, null);
            }
            bool r = await platform.SendChatMessageAsync(json);
            // The success flag is exactly what SendChatMessageAsync returned.
            return new Models.HandleResult(r, null);
        }
    }
}
