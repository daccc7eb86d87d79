/*
 * Handles "StopYoutubeBroadcast". It fetches the Youtube streaming wrapper from FPSService and
 * calls StopBroadcast on it inside a thread-pool task started with Task.Run. The pid and payload
 * are not used.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.StreamingWrappers;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class StopYoutubeBroadcastHandler : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "StopYoutubeBroadcast";
            }
        }

        #endregion

        protected override Task<Ixtelin.GameCaster.Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run<Ixtelin.GameCaster.Models.HandleResult>(()=> {
                HandleResult ret = null;
                // The as cast yields null when the returned wrapper is null or is not a
                // YoutubeWrapper. That case and the stopped case both return null, so the caller
                // cannot tell them apart.
                var wrapper = SingletonBase<FPSService>.Instance.GetStreamingWrapper(StreamingPlatform.Youtube) as YoutubeWrapper;
                if(wrapper == default(YoutubeWrapper))
                {
                    return ret;
                }
                wrapper.StopBroadcast();
                
                return ret;
            });
        }
    }
}
