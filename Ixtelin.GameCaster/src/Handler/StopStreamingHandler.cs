/*
 * Handles "StopStreaming". The payload's TriggerType goes to FPSService.StopStreamingAsync, and
 * its boolean result becomes the success flag.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class StopStreamingHandler : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "StopStreaming";
            }
        }

        protected override async Task<Ixtelin.GameCaster.Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            TriggerType triggerType = await JsonHelper.JsonDeserializeAsync<TriggerType>(json);

            var result = await SingletonBase<FPSService>.Instance.StopStreamingAsync(triggerType);

            // The data reuses StartStreamingResult: true maps to Success and false to Failure.
            // Callers therefore read stop outcomes with the same enum as starts.
            return new HandleResult(result, result ? StartStreamingResult.Success : StartStreamingResult.Failure);
        }

        #endregion
    }
}
