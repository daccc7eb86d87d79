/*
 * Handles StreamAuthorize by reading a StreamAuthorizeParameter from the JSON payload. It passes
 * the parameter to ToClientStreamAuthorize on InterProcessService.LastestInstance and wraps the
 * awaited result as JSON.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Host;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;

namespace Ixtelin.GameCasterEx.Handlers
{
    [Export("StreamAuthorize", typeof(IHandler))]
    internal class StreamAuthorize : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            var para = JsonHelper.JsonDeserialize<StreamAuthorizeParameter>(data);
            // Nothing here returns early, so every request that completes yields a JSON result.
            var result = await InterProcessService.LastestInstance.ToClientStreamAuthorize(para);
            return new HandleResult(HandleResultType.JSON, result);
        }
    }
}
