/*
 * Captures an image for a game from a JSON request: HandleAsync reads the game name and trigger
 * from the payload and awaits the capture on the big-data service of the latest inter-process
 * service instance.
 */
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Host;
using Ixtelin.GameCaster.Host.Handlers;
using Ixtelin.GameCasterEx.ConcreteGameCasterService;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.GameCasterEx.Handlers
{
    /// <summary>
    /// Big data capture image.
    /// </summary>
    [Export("BigDataCaptureImage", typeof(IHandler))]
    class BigDataCaptureImage : BaseHandler
    {
        /// <summary>
        /// Handles the big data capture image.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="data">Data.</param>
        public override async Task<HandleResult> HandleAsync(string data)
        {
            var input = JsonHelper.JsonDeserialize<dynamic>(data);
            var gameName = (string)input.GameName;
            // Because input is dynamic, this cast is resolved at run time, so a trigger value that
            // cannot convert to TriggerType throws here.
            var trigger = (TriggerType)input.Trigger;

            await InterProcessService.LastestInstance.BigDataService.CaptureImageAsync(gameName, trigger);

            // No HandleResult is built, so the caller gets null.
            return null;
        }
    }
}
