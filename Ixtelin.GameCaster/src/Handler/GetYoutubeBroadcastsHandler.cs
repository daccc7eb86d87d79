/*
 * Lists up to ten YouTube broadcasts for the selected streaming account. It first checks the
 * account with StreamManager, then takes the cached YouTube authorization. Next it checks that the
 * access token may live stream, and finally fetches the broadcasts through the YouTube wrapper.
 * Each failure path returns an unsuccessful HandleResult whose payload separates the cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models.InGame;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.StreamingWrappers;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class GetYoutubeBroadcastsHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "GetYoutubeBroadcasts";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            var account = FPSConfigManager.GetSelectedStreamingAccount();
            var platform = FPSService.Instance.GetStreamingWrapper(StreamingPlatform.Youtube) ;
            var wrapper = platform as YoutubeWrapper;
            var checkValidResult = await StreamManager.Instance.IsAccountValid(StreamingPlatform.Youtube, account.Info);
            // Only a network failure stops the command here. An invalid account with no network
            // error carries on to the cached-token checks below.
            if(!checkValidResult.Result && checkValidResult.IsNetworkErr)
            {
                return new Models.HandleResult(false, "NetworkError");
            }
            List<YoutubeBroadcastEvent> events;
            try
            {
                var authInfo = StreamManager.Instance.GetCacheInfo(StreamingPlatform.Youtube) as YoutubeAuthorizationInfo;
                // If there is no cached YouTube authorization, or the cache holds info of another
                // type, the command fails with a null payload.
                if(authInfo==null)
                {
                    return new Models.HandleResult(false, null);
                }
                if (!wrapper.CanDoLiveStream(authInfo.AccessToken))
                {
                    // This failure carries a page address instead of null, which lets the caller
                    // tell the no-live-streaming case apart from the others.
                    return new Models.HandleResult(false, "https://www.youtube.com/my_live_events");
                }
                events = await wrapper.GetAllBroadcastsAsync(authInfo.AccessToken);
                if (events!=null)
                {
                    // Only the first ten are kept; for example, 25 events become the first 10.
                    // Null events pass through as a success with a null list.
                    events = events.Take(10).ToList();
                }
            }
            catch (Exception)
            {
                // Any exception from the cache lookup, the token check or the fetch becomes a
                // failure with a null payload.
                return new Models.HandleResult(false, null);
            }
            return new Models.HandleResult(true, events);
        }
    }
}
