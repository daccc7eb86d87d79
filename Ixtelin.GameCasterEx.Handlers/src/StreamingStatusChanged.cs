/*
 * Handles StreamingStatusChanged synchronously by reading a StreamingStatus from the JSON payload.
 * It passes the status to RaiseStreamingStatusChanged on InterProcessService.LastestInstance and
 * then returns null rather than a result.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;

namespace Ixtelin.GameCasterEx.Handlers
{
    [Export("StreamingStatusChanged", typeof(IHandler))]
    internal class StreamingStatusChanged : BaseHandler
    {
        protected override HandleResult HandleSync(string data)
        {
            var streamingStatus = JsonHelper.JsonDeserialize<StreamingStatus>(data);
            InterProcessService.LastestInstance.RaiseStreamingStatusChanged(streamingStatus);
            return null;
        }
    }
}
