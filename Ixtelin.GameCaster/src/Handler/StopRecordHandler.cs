/*
 * Handles "StopRecord" by reading a TriggerType from the payload and awaiting
 * FPSService.StopRecordingAsync with it.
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
    class StopRecordHandler : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "StopRecord";
            }
        }

        protected override async Task<Ixtelin.GameCaster.Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            TriggerType triggerType;
            triggerType = await JsonHelper.JsonDeserializeAsync<TriggerType>(json);

            await SingletonBase<FPSService>.Instance.StopRecordingAsync(triggerType);

            // The success flag is always true. The data is the IsRecording flag read after the
            // stop, so a caller must check it to learn whether recording is still running.
            return new HandleResult(true, SingletonBase<XSplitGameCasterEx>.Instance.IsRecording);
        }

        #endregion
    }
}
