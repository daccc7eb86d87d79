/*
 * Handles StreamAccountIsValid by reading a StreamAccountValidParameter from the JSON payload. It
 * forwards the parameter through ToClientStreamAccountIsValid and returns the awaited answer as
 * JSON.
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
    [Export("StreamAccountIsValid", typeof(IHandler))]
    internal class StreamAccountIsValid : BaseHandler
    {
        public override async Task<HandleResult> HandleAsync(string data)
        {
            var para = JsonHelper.JsonDeserialize<StreamAccountValidParameter>(data);
            // HandleAsync finishes only once this await does, and an exception from the call
            // propagates out of it.
            var result = await InterProcessService.LastestInstance.ToClientStreamAccountIsValid(para);
            return new HandleResult(HandleResultType.JSON, result);
        }
    }
}
