/*
 * Starts a recording from a JSON request: HandleAsync pulls the game name, trigger, IsWinonaExist
 * flag and video card name out of the payload and awaits the big-data service of the latest
 * inter-process service instance.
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
    /// Big data start recording.
    /// </summary>
    [Export("BigDataStartRecording", typeof(IHandler))]
    class BigDataStartRecording : BaseHandler
    {
        /// <summary>
        /// Handles the big data start recording.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="data">Data.</param>
        public override async Task<HandleResult> HandleAsync(string data)
        {
            var input = JsonHelper.JsonDeserialize<dynamic>(data);
            var gameName = (string)input.GameName;
            var trigger = (TriggerType)input.Trigger;
            // A dynamic cast to bool throws at run time on a null or non-boolean value, while the
            // string casts accept null.
            var isWinonaExist = (bool)input.IsWinonaExist;
            var videoCardName = (string)input.VideoCardName;

            // The call takes its arguments in a different order from how they are read: the video
            // card name comes before the flag.
            await InterProcessService.LastestInstance.BigDataService.StartRecordingAsync(gameName, videoCardName, isWinonaExist, trigger);

            // No HandleResult is built, so the caller gets null.
            return null;
        }
    }
}
