/*
 * Handles StreamDeleteAccount by reading a StreamingPlatform from the JSON payload and awaiting
 * ToClientStreamDeleteAccount for it.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;

namespace Ixtelin.GameCasterEx.Handlers
{
    [Export("StreamDeleteAccount", typeof(IHandler))]
    internal class StreamDeleteAccount : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            var para = JsonHelper.JsonDeserialize<StreamingPlatform>(data);
            await InterProcessService.LastestInstance.ToClientStreamDeleteAccount(para);
            // The delete call gives back no value, so the reply is a JSON result wrapping null.
            return new HandleResult(HandleResultType.JSON, null);
        }
    }
}
