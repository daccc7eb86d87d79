/*
 * Starts streaming from a JSON request: HandleAsync reads the game name, trigger, platform,
 * IsWinonaExist flag and video card name and awaits the big-data service of the latest
 * inter-process service instance with them.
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
    /// Big data start streaming.
    /// </summary>
    [Export("BigDataStartStreaming", typeof(IHandler))]
    class BigDataStartStreaming : BaseHandler
    {
        /// <summary>
        /// Handles the big data start streaming.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="data">Data.</param>
        public override async Task<HandleResult> HandleAsync(string data)
        {
            var input = JsonHelper.JsonDeserialize<dynamic>(data);
            var gameName = (string)input.GameName;
            var trigger = (TriggerType)input.Trigger;
            var platform = (string)input.Platform;
            // A dynamic cast to bool throws at run time if the flag is null or not boolean.
            var isWinonaExist = (bool)input.IsWinonaExist;
            var videoCardName = (string)input.VideoCardName;

            // Platform goes second and the video card name comes before the flag, which is not the
            // order in which they are read.
            await InterProcessService.LastestInstance.BigDataService.StartStreamingAsync(gameName, platform, videoCardName, isWinonaExist, trigger);

            // No HandleResult is built, so the caller gets null.
            return null;
        }
    }
}
