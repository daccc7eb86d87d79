/*
 * Implements the YouTube Live streaming wrapper. Every platform call goes through an
 * XSplitServicesQuery sent with QuerySync("youtube", operation), and results come back as flat
 * named properties. StartStreamingAsync picks a resolution and has StartBroadcastEvent create or
 * reuse a broadcast and its ingest stream, bind them, and remember the event. It then points the
 * local encoder at the stream's RTMP address and starts streaming. When the encoder reports
 * strmpublished, a 10-second timer polls the broadcast status and moves it toward live.
 * StopStreamingAsync stops the encoder and polling, and StopBroadcast completes the broadcast and
 * deletes its generated streams; lastestInfo, currentBroadcastEvent, stopTimer and isStreaming
 * carry state between these calls.
 */
using Newtonsoft.Json.Linq;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.Account;
using Ixtelin.GameCaster.Models.InGame;
using Ixtelin.GameCaster.Models.Native;
using Ixtelin.GameCaster.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using XSplitServicesFrameworkLib;

namespace Ixtelin.GameCaster.StreamingWrappers
{
    /// <summary>
    /// MEF export under the IStreamingWrapper contract, so a composition container can supply this
    /// class wherever that interface is imported.
    /// </summary>
    [Export(typeof(IStreamingWrapper))]
    public class YoutubeWrapper : IStreamingWrapper
    {
        /// <summary>
        /// Several methods replace this with a new manager configured from
        /// FPSService.Instance.XConfiguration before they query; the queries themselves are
        /// separate XSplitServicesQuery objects.
        /// </summary>
        private XSplitServicesMgr streamServiceMgr;
        /// <summary>
        /// Tells a running tick not to restart the timer. StopStreamingAsync sets it to true, and
        /// StartTimer clears it only when it actually starts the timer.
        /// </summary>
        private bool stopTimer;
        /// <summary>
        /// Holds the last non-empty broadcast status the timer tick read, written just before that
        /// status is sent in-game.
        /// </summary>
        private string lastStatus;

        /// <summary>
        /// Set by StartStreamingAsync after the stream is prepared. It points at the channel's live
        /// page for the default broadcast, otherwise at the watch page keyed by the broadcast Id.
        /// </summary>
        public string ShareLink { get; private set; }
        /// <summary>
        /// Last title applied. SetTitleAsync compares its Status to skip unchanged titles, and
        /// StartBroadcastEvent replaces it with the game title carrying the broadcast's title.
        /// </summary>
        public GameTitleInfo Title { get; private set; }
        /// <summary>
        /// Written only by SetDelay.
        /// </summary>
        public int Delay { get; private set; }
        public StreamingPlatform Plaform
        {
            get
            {
                return StreamingPlatform.Youtube;
            }
        }

        /// <summary>
        /// Created with a 10 000 ms interval in the constructor and started only through
        /// StartTimer. System.Timers.Timer raises Elapsed on a thread-pool thread, so the tick runs
        /// off the caller's thread.
        /// </summary>
        private System.Timers.Timer youtubeTimer;
        /// <summary>
        /// Credentials captured at the start of StartStreamingAsync, before the broadcast is
        /// validated. The timer tick and StopBroadcast read them, and StopBroadcast clears them.
        /// </summary>
        private YoutubeAuthorizationInfo lastestInfo;
        /// <summary>
        /// Assigned in StartBroadcastEvent only after a stream was obtained and the bind attempted.
        /// While it is null, the tick does nothing, StopBroadcast returns early and
        /// UpdateBroadcastTitle reports false.
        /// </summary>
        private YoutubeBroadcastEvent currentBroadcastEvent;
        /// <summary>
        /// True only after the encoder start succeeded in StartStreamingAsync, and cleared by
        /// StopStreamingAsync. SetTitleAsync sends a title to YouTube only while this is true.
        /// </summary>
        private bool isStreaming;

        /// <summary>
        /// GetAllStream returns this list instead of querying whenever caching is requested and the
        /// list holds at least one entry.
        /// </summary>
        private List<YoutubeStream> cacheAllStream = new List<YoutubeStream>();

        public YoutubeWrapper()
        {
            // 10 * 1000 ms gives a 10-second poll interval; the handler is attached once here so
            // repeated starts do not stack handlers.
            youtubeTimer = new System.Timers.Timer(10 * 1000);
            youtubeTimer.Elapsed += youtubeTimer_Elapsed;
        }

        /// <summary>
        /// Subscribed in StartStreamingAsync. Only the strmpublished event starts polling, because
        /// the broadcast can only be moved forward once the encoder is publishing; every other
        /// event type is ignored.
        /// </summary>
        void Instance_StreamEvent(object sender, Models.Native.StreamEventArgs e)
        {
            if (e.EventType != null && e.EventType == StreamingEventType.strmpublished)
            {
                StartTimer();
            }
        }

        /// <summary>
        /// Stores the value on a pool thread and always reports true; nothing is sent to the
        /// service.
        /// </summary>
        public Task<bool> SetDelay(int seconds)
        {
            return Task.Run(() =>
            {
                Delay = seconds;
                return true;

            });
        }
        /// <summary>
        /// Returns false when the credentials are not YouTube ones. Returns true without any call
        /// when the new title is null or its Status equals the current Title's Status. Otherwise it
        /// stores the title and, only while streaming, pushes it through UpdateBroadcastTitle; when
        /// not streaming, the title is kept for later and the result is false.
        /// </summary>
        public async Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo title, StreamAuthorizationInfo para)
        {
            YoutubeAuthorizationInfo info = para as YoutubeAuthorizationInfo;
            if (info == null)
            {
                return new NetworkResult<bool>(false);
            }
            var result = new NetworkResult<bool>(false);
            // Only Status is compared, so a title object that differs in other fields but has the
            // same Status is treated as unchanged.
            if (title == null || (Title != null && title.Status == Title.Status))
            {
                return new NetworkResult<bool>(true);
            }
            Title = title;
            if (isStreaming)
            {
                return await UpdateBroadcastTitle(info.AccessToken, title.Status);
            }
            return result;
        }

        /// <summary>
        /// Returns TokenExpired for non-YouTube credentials and Failure when the parameter is not a
        /// YoutubeBroadcastEvent. It also fails when the broadcast cannot be prepared or a custom
        /// stream's format is unreadable. The order matters: prepare the broadcast and stream,
        /// write the RTMP target, subscribe to encoder events, then start the encoder.
        /// </summary>
        public async Task<StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, StreamAuthorizationInfo para, object parameter)
        {
            YoutubeAuthorizationInfo info = para as YoutubeAuthorizationInfo;
            if (info == null)
            {
                return StartStreamingResult.TokenExpired;
            }
            lastestInfo = info;

            var broadcastEvent = parameter as YoutubeBroadcastEvent;

            if (broadcastEvent == null)
            {
                return StartStreamingResult.Failure;
            }
            var streamConfig = FPSConfigManager.AllConfig.StreamingConfig;

            var resolution = FPSConfigManager.AllConfig.StreamingConfig.VideoResolution;
            // With automatic settings the configured resolution is ignored and 720p is requested
            // from YouTube; the stream's actual format is then handed to the encoder below.
            bool autoResolution = FPSConfigManager.AllConfig.StreamingConfig.UseAutomaticSetting;
            if (autoResolution)
            {
                resolution = Resolution.Resolution720p;
            }

            // 540p is requested as 480p, for example a configured Resolution540p creates a stream
            // with format "480p". CreateStream applies the same mapping to its format.
            var resolution_obs = resolution == Resolution.Resolution540p ? Resolution.Resolution480p : resolution;

            // A null stream here covers an unparsable scheduled start time, a failed insert or
            // stream creation, a missing bound stream, and any exception inside
            // StartBroadcastEvent.
            var stream = await StartBroadcastEvent(info.AccessToken, broadcastEvent, resolution_obs, 0, xsplitGame.wndname);
	        if (stream == null)
	        {
	            return StartStreamingResult.Failure;
	        }

            // Stays null, letting StartStreaming keep its own resolution, unless automatic
            // settings are on and a custom broadcast supplied a stream format.
            Resolution? streamingResolution = null;
            // The default broadcast skips the format check, so its Resolution and the encoder
            // resolution are left unchanged.
            if (!broadcastEvent.IsDefault)
            {
                // Transfer(string) returns null for an empty or unknown format, and the start then
                // reports failure.
                var transfer = Transfer(stream.format);
                if (transfer == null)
                {
                    return StartStreamingResult.Failure;
                }
                Resolution resIn = transfer.Value;
                // The comparison relies on the Resolution enum's numeric order. For example,
                // manual 1080p with an existing bound stream in "720p" yields resIn 720p, which is
                // below 1080p, so the encoder is lowered to 720p to match the stream.
                if (!autoResolution && resIn < resolution)
                {
                    await SingletonBase<XSplitGameCasterEx>.Instance.SetStreamingResolutionAsync(resIn);
                }

                broadcastEvent.Resolution = resIn;
                if (autoResolution)
                {
                    streamingResolution = resIn;
                }
            }

            // The RTMP target must be written before StartStreaming so the encoder pushes to this
            // stream's ingestion address.
            await SetYoutubeStream(stream);

            if (broadcastEvent.IsDefault)
            {
                ShareLink = string.Format("https://gaming.youtube.com/channel/{0}/live", stream.channelId);
            }
            else
            {
                ShareLink = string.Format("https://www.youtube.com/watch?v={0}", broadcastEvent.Id);
            }

            var streamingConfig = FPSConfigManager.AllConfig.CommonConfig;
            // Removing before adding keeps exactly one subscription when streaming is started more
            // than once.
            SingletonBase<XSplitGameCasterEx>.Instance.StreamEvent -= Instance_StreamEvent;
            SingletonBase<XSplitGameCasterEx>.Instance.StreamEvent += Instance_StreamEvent;

            // The encoder result alone decides the returned status and isStreaming; the broadcast
            // prepared above is left in place on failure.
            if (await SingletonBase<XSplitGameCasterEx>.Instance.StartStreaming(xsplitGame, streamingConfig.VideoSaveDir , streamingResolution))
            {
                isStreaming = true;
                return StartStreamingResult.Success;
            }
            else
            {
                isStreaming = false;
                return StartStreamingResult.Failure;
            }

            
        }

        /// <summary>
        /// Stops the encoder first, then halts polling and detaches from encoder events. Setting
        /// stopTimer keeps a tick that is already running from restarting the timer. The broadcast
        /// itself is not completed here; StopBroadcast does that.
        /// </summary>
        public async Task<bool> StopStreamingAsync()
        {
            bool result = await SingletonBase<XSplitGameCasterEx>.Instance.StopStreamingAsync(false);
            if (youtubeTimer != null)
            {
                youtubeTimer.Stop();
            }
            SingletonBase<XSplitGameCasterEx>.Instance.StreamEvent -= Instance_StreamEvent;
            stopTimer = true;
            isStreaming = false;
            return result;
        }

        /// <summary>
        /// Runs synchronously and returns at once if no broadcast was started or credentials were
        /// cleared. It sends a "complete" transition with auto false, so the given status is used
        /// without a lookup. It then deletes every listed stream whose title ends with the
        /// broadcast Id; CreateStream builds stream titles ending in the event id, so these are the
        /// generated streams. Finally it clears the broadcast and credentials.
        /// </summary>
        internal void StopBroadcast()
        {
            var info = lastestInfo;
            if (info == null || currentBroadcastEvent == null)
            {
                return;
            }

            // The transition result is only logged; stream cleanup and state reset happen whether
            // or not it succeeded.
            var result = TransitionEvent(info.AccessToken, currentBroadcastEvent.Id, "complete", false);

            FPSService.Instance.PrintLog("TransitionEvent complete:" + result);

            // May return the cached list when it has entries, and null when no streams are listed,
            // in which case nothing is deleted.
            var allStreams = GetAllStream(info.AccessToken);
            if (allStreams != null)
            {
                allStreams.Where((m) =>
                {
                    return m.title.EndsWith(currentBroadcastEvent.Id, StringComparison.InvariantCultureIgnoreCase);
                }).ToList().ForEach((m) =>
                {
                    DeleteStream(info.AccessToken, m.id);
                });
            }

            currentBroadcastEvent = null;
            lastestInfo = null;
        }
        
        /// <summary>
        /// Acts only while the timer is stopped. It clears stopTimer so later ticks may restart it,
        /// so a repeated strmpublished event while polling changes nothing.
        /// </summary>
        internal void StartTimer()
        {
            if (youtubeTimer.Enabled == false)
            {
                youtubeTimer.Start();
                stopTimer = false;
            }
        }

        /// <summary>
        /// async void, so callers cannot await it or see its errors. It blanks the service name and
        /// the three stored token properties in order; any exception stops the remaining writes and
        /// is only logged.
        /// </summary>
        public async void Deauthorize()
        {
            try
            {
                await SingletonBase<XSplitGameCasterEx>.Instance.SetGamecasterProperty("streaming\\service-name", "");
                await SingletonBase<XSplitGameCasterEx>.Instance.SetGamecasterProperty("streaming\\youtube\\access-token", "");
                await SingletonBase<XSplitGameCasterEx>.Instance.SetGamecasterProperty("streaming\\youtube\\refresh-token", "");
                await SingletonBase<XSplitGameCasterEx>.Instance.SetGamecasterProperty("streaming\\youtube\\token-expiry", "");
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("Youtube Deauthorize Ex:" + ex, true);
            }
        }

        /// <summary>
        /// Runs two queries on a pool thread: the default broadcast, and the user's own broadcasts
        /// filtered to UI-visible statuses. The first default broadcast found is placed at index 0.
        /// The result is never null; it is an empty list when neither query returns anything.
        /// </summary>
        public Task<List<YoutubeBroadcastEvent>> GetAllBroadcastsAsync(string accessToken)
        {
            return Task.Run<List<YoutubeBroadcastEvent>>(() =>
            {
                var defaultEvent = GetBroadcasts(accessToken, true, null, true);
                var broadcastEvents = GetBroadcasts(accessToken, true, null, false);
                if (broadcastEvents == null)
                {
                    broadcastEvents = new List<YoutubeBroadcastEvent>();
                }
                if (defaultEvent!=null&&defaultEvent.Count>0)
                {
                    broadcastEvents.Insert(0, defaultEvent[0]);
                }
                return broadcastEvents;

            });
        }

        /// <summary>
        /// Returns false for an empty token, or when the stream listing fails with an error and
        /// response code "403". Otherwise it returns whether the "total" property parses as an
        /// integer, so "0" gives true and a missing total gives false. An exception is logged and
        /// yields true.
        /// </summary>
        public bool CanDoLiveStream(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                return false;
            }
            streamServiceMgr = new XSplitServicesMgr();
            streamServiceMgr.Configuration = FPSService.Instance.XConfiguration;
            string error = null;
            XSplitServicesQuery query = null;
            try
            {
                query = new XSplitServicesQuery();
                query["mine"] = "true";
                query["access_token"] = accessToken;
                query["id"] = "";
                query["maxResults"] = "";
                query["pageToken"] = "";
                query["default"] = "";
                query = query.QuerySync("youtube", "ListStreams");
                var code = query.TryGetProperty("responseCode");
                error = query.TryGetProperty("error");
                if (!string.IsNullOrEmpty(error) && code == "403")
                {
                    return false;
                }

                var content = query["responseContent"];
                var json = query["json"];
                int total;
                return int.TryParse(query["total"], NumberStyles.Integer, NumberFormatInfo.InvariantInfo,out total);
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog(string.Format("Youtube CanDoLiveStream Ex:{0},Error:{1}",ex,error),true);
                return true;
            }
        }

        /// <summary>
        /// Runs GetUserInfo on a pool thread.
        /// </summary>
        public Task<NetworkResult<string>> GetUserInfoAsync(string token)
        {
            return Task.Run<NetworkResult<string>>(() =>
            {
                return this.GetUserInfo(token);

            });
        }
        /// <summary>
        /// Returns an empty result when the service gives no name but reports an error. Otherwise
        /// it wraps the name and passes true as the second argument when the name is null, the same
        /// argument the catch block sets for network errors.
        /// </summary>
        public NetworkResult<string> GetUserInfo(string token)
        {
            try
            {
                streamServiceMgr = new XSplitServicesMgr();
                streamServiceMgr.Configuration = FPSService.Instance.XConfiguration;
                XSplitServicesQuery query = new XSplitServicesQuery();
                query["access_token"] = token;
                query = query.QuerySync("youtube", "GetUserInfo");
                var content = query.TryGetProperty("responseContent");
                var json = query.TryGetProperty("json");
                var error = query.TryGetProperty("error");
                var name = query.TryGetProperty("name");
                if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(error))
                {
                    return new NetworkResult<string>();
                }
                return new NetworkResult<string>(name, name == null);
            }
            catch (Exception ex)
            {
		        FPSService.Instance.PrintLog("Youtube GetUserInfo Ex: " + ex,true);
                if (StaticExtend.IsNetWorkError(ex))
                {
                    return new NetworkResult<string>(null, true);
                }
                return new NetworkResult<string>();
            }
        }

        /// <summary>
        /// This is async void on a timer thread. The timer is stopped during the tick so slow
        /// service calls cannot overlap. A failed status request restarts the timer unless a stop
        /// was requested. The other early returns after the Stop leave the timer stopped.
        /// </summary>
        async void youtubeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // These two returns come before the Stop call, so the timer keeps firing every 10
            // seconds until a broadcast and credentials exist.
            if (currentBroadcastEvent == null)
            {
                return;
            }
            // Copied to a local so StopBroadcast clearing the field during the tick cannot null it
            // between the check and its use.
            var info = lastestInfo;
            if (info == null)
            {
                return;
            }
            // Stopped here so slow service calls below cannot overlap with the next tick.
            youtubeTimer.Stop();
            string status;
            try
            {
                status = GetEventStatus(info.AccessToken, currentBroadcastEvent.Id);
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("Youtube GetEventStatus Ex:" + ex, true);
                if (stopTimer == false)
                {
                    youtubeTimer.Start();
                }
                return;
            }
            // An empty status or a stop request ends polling; the timer stays stopped.
            if (string.IsNullOrEmpty(status) || stopTimer)
            {
                return;
            }

            lastStatus = status;


            // Each non-empty status read while polling is sent in-game, including repeats of the
            // same status.
            await FPSManagerWrapper.NotifyInGameAsync("StreamingStatusChanged", new StreamEventArgs(status, null, "youtubeStatus"));

            string lowerStatus = status.ToLower();
            // "live" and "complete" are end states, compared case-insensitively. Both raise the
            // streaming-start notification and leave the timer stopped.
            if(lowerStatus == "live" || lowerStatus == "complete")
            {
                SingletonBase<FPSService>.Instance.RaiseStreamingStart();
                if (youtubeTimer != null)
                {
                    youtubeTimer.Stop();
                }
                return;
            }

            var broadcastid = currentBroadcastEvent.Id;
            // Only custom broadcasts are transitioned; the default broadcast is just watched until
            // it reports live or complete.
            if (!currentBroadcastEvent.IsDefault)
            {
                // With auto true, TransitionEvent looks up the broadcast and chooses the next
                // status itself, so the status passed here only matters if that lookup returns
                // nothing.
                TransitionEvent(info.AccessToken, currentBroadcastEvent.Id, status, true);
            }

            // Polling continues only if no stop was requested while this tick ran.
            if (stopTimer == false)
            {
                youtubeTimer.Start();
            }

        }

        /// <summary>
        /// Looks up a single broadcast by id and returns the first entry's Status. It returns null
        /// when nothing is listed, which makes the tick stop polling.
        /// </summary>
        string GetEventStatus(string accessToken, string id)
        {
            string stats = null;
            var events = GetBroadcasts(accessToken, false, id, false);
            if (events != null && events.Count > 0)
            {
                stats = events[0].Status;
            }
            FPSService.Instance.PrintLog(string.Format("get Stauts {0} -------- id:{1}", stats, id));
            return stats;
        }

        /// <summary>
        /// Returns false for an empty id, or when the service reports an error, whose response
        /// content is logged.
        /// </summary>
        private bool DeleteStream(string accessToken, string streamId)
        {
            if (string.IsNullOrEmpty(streamId))
            {
                return false;
            }
            var item = new XSplitServicesQuery();
            item["access_token"] = accessToken;
            item["id"] = streamId;
            XSplitServicesQuery queryResult = item.QuerySync("youtube", "DeleteStream");
            string error = queryResult.TryGetProperty("error");
            if (!string.IsNullOrEmpty(error))
            {
                string message = queryResult.TryGetProperty("responseContent");
                FPSService.Instance.PrintLog(string.Format("DeleteStream error:{0}------------conent:{1}", error, message));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false for an empty id or token. With auto, the current status decides the
        /// request: "testing" or "liveStarting" becomes "live", "complete" becomes empty and no
        /// request is sent, and anything else becomes "testing" when EnableMonitorStream parses as
        /// true and "live" otherwise. For example, "ready" with monitoring on moves to "testing",
        /// and the next tick moves it to "live".
        /// </summary>
        private bool TransitionEvent(string accessToken, string id, string status, bool auto)
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            bool result = false;
            if (!string.IsNullOrEmpty(accessToken))
            {
                var item = new XSplitServicesQuery();
                item["access_token"] = accessToken;
                item["id"] = id;
                if (auto)
                {
                    var events = GetBroadcasts(accessToken, false, id, false);
                    if (events != null && events.Count > 0)
                    {
                        bool enableTest;
                        // An EnableMonitorStream that does not parse leaves enableTest false, so
                        // such a broadcast goes straight to "live".
                        bool.TryParse(events[0].EnableMonitorStream, out enableTest);
                        var currStatus = events[0].Status;
                        FPSService.Instance.PrintLog(string.Format("set currStatus {0} --------- id:{1}", currStatus, id));
                        if ("testing".Equals(currStatus, StringComparison.InvariantCultureIgnoreCase) || "liveStarting".Equals(currStatus, StringComparison.InvariantCultureIgnoreCase))
                        {
                            status = "live";
                        }
                        else if ("complete".Equals(currStatus, StringComparison.InvariantCultureIgnoreCase))
                        {
                            status = "";
                        }
                        else
                        {
                            status = enableTest ? "testing" : "live";
                        }
                    }
                   
                }
                if (!string.IsNullOrEmpty(status))
                {
                    item["broadcastStatus"] = status;
                    XSplitServicesQuery queryResult = item.QuerySync("youtube", "TransitionBroadcast");
                    var resultId = queryResult.TryGetProperty("id");
                    var json = queryResult["json"];
                    // Success means the response carried a non-empty broadcast id.
                    result = !string.IsNullOrEmpty(resultId);
                    FPSService.Instance.PrintLog(string.Format("set status {0} --------- result:{1}--------json:{2}", status, result, json));
                }
            }
            return result;
        }

        //Get single->ids!= null.  Get multi->ids = null
        public List<YoutubeBroadcastEvent> GetBroadcasts(string accessToken, bool filterValidForUi, string id, bool includeDefault)
        {
            // Passing an id fetches that single broadcast; passing null lists many, either the
            // default broadcast or the user's own broadcasts. Returns null when the token is empty
            // or nothing was kept, otherwise every kept event across all pages.
            streamServiceMgr = new XSplitServicesMgr();
            streamServiceMgr.Configuration = FPSService.Instance.XConfiguration;
            List<YoutubeBroadcastEvent> result = null;
            if (!string.IsNullOrEmpty(accessToken))
            {
                // Page size sent as maxResults and also used below to decide whether another page
                // exists.
                int eachSize = 50;
                string pageToken = null;
                List<string> list = null;
                // With filtering, broadcasts whose status is outside this list are dropped,
                // compared case-insensitively; a broadcast with an empty status is still kept.
                if (filterValidForUi)
                {
                    list = new List<string>()
                    {
                        "ready","live", "liveStarting","created","testing"
                        
                    };
                }

                do
                {
                    var item = new XSplitServicesQuery();
                    // An id lookup clears both scopes. Otherwise exactly one of "default" and
                    // "mine" is "true", depending on includeDefault.
                    if (!string.IsNullOrEmpty(id))
                    {
                        item["default"] = "";
                        item["mine"] = "";
                    }
                    else
                    {
                        item["default"] = includeDefault ? "true" : "";
                        item["mine"] = includeDefault ? "" : "true";
                    }
                    item["access_token"] = accessToken;
                    item["id"] = id ?? "";
                    item["broadcastStatus"] = includeDefault ? "" : "all";
                    item["maxResults"] = eachSize.ToString();
                    item["pageToken"] = pageToken ?? "";
                    XSplitServicesQuery queryResult = item.QuerySync("youtube", "ListBroadcasts");
                    var totalString = queryResult.TryGetProperty("total");
                    // A response without "total" ends the loop, keeping whatever earlier pages
                    // produced, possibly null.
                    if (string.IsNullOrEmpty(totalString))
                    {
                        var json = queryResult["json"];
                        break;
                    }
                    else
                    {
                        var resultString = queryResult.TryGetProperty("result_count");
                        uint total;
                        uint.TryParse(totalString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out total);
                        uint each;
                        uint.TryParse(resultString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out each);
                        // Results arrive as numbered properties starting at 1. Each public
                        // property name gets a lowercase first letter and the index appended, so
                        // ScheduledStartTime for the first item is read as "scheduledStartTime1".
                        for (uint i = 0; i < each; i++)
                        {
                            var yb = new YoutubeBroadcastEvent();
                            foreach (var prop in typeof(YoutubeBroadcastEvent).GetProperties(BindingFlags.Public | BindingFlags.Instance).ToList())
                            {
                                var field = string.Format("{0}{1}", prop.Name.Substring(0, 1).ToLower(), prop.Name.Substring(1));
                                // The Resolution property is not read from the response.
                                if (field == "resolution")
                                {
                                    continue;
                                }
                                var value = queryResult.TryGetProperty(string.Format("{0}{1}", field, i + 1));
                                prop.SetValue(yb, value);
                            }
                            if (list != null)
                            {
                                if (!string.IsNullOrEmpty(yb.Status) && !list.Contains(yb.Status, StringComparer.InvariantCultureIgnoreCase))
                                {
                                    continue;
                                }
                            }
                            if (result == null)
                            {
                                result = new List<YoutubeBroadcastEvent>();
                            }
                            // Marks every event from a default-broadcast query as default, which
                            // later chooses the share link, skips the format check and blanks the
                            // schedule times in updates.
                            yb.IsDefault = includeDefault;
                            result.Add(yb);
                        }

                        // Another page is requested only when the total exceeds 50 and this page
                        // was full. The raw result_count is used, so filtered-out items still
                        // count. For example, with a total of 120, pages of 50 and 50 continue and
                        // a page of 20 stops.
                        if (total > eachSize && each == eachSize)
                        {
                            pageToken = queryResult.TryGetProperty("nextPageToken");
                        }
                        else
                        {
                            pageToken = null;
                        }
                    }
                } while (string.IsNullOrEmpty(pageToken) == false);

            }
            return result;
        }
        /// <summary>
        /// Switches the encoder to a custom service and points it at this stream's name and RTMP
        /// ingestion address, in that order.
        /// </summary>
        internal async Task SetYoutubeStream(YoutubeStream stream)
        {
            await SingletonBase<XSplitGameCasterEx>.Instance.SetGamecasterProperty("streaming\\service-name", "custom");
            await SingletonBase<XSplitGameCasterEx>.Instance.SetGamecasterProperty("streaming\\custom\\streamname", stream.streamName);
            await SingletonBase<XSplitGameCasterEx>.Instance.SetGamecasterProperty("streaming\\custom\\rtmpurl", stream.ingestionAddress);
        }
        /// <summary>
        /// Returns null for a null event or an unparsable start time. A missing end time becomes
        /// start plus one hour, and both times are rewritten on the event as UTC round-trip
        /// strings. It then inserts a broadcast if there is no Id, creates a stream if none is
        /// bound, or fetches the bound stream. The game title is updated even when no stream
        /// results, but the bind and currentBroadcastEvent are only set when a stream exists.
        /// </summary>
        private async Task<YoutubeStream> StartBroadcastEvent(string token, YoutubeBroadcastEvent broadcastEvent,
            Ixtelin.GameCaster.Common.Capture.Resolution resolution, int delay, string gameName)
        {
            if (broadcastEvent == null)
            {
                return null;
            }
            // An empty EnableMonitorStream is stored as "false", so TransitionEvent and
            // UpdateBroadcast later see a parseable value.
            if (string.IsNullOrEmpty(broadcastEvent.EnableMonitorStream))
            {
                broadcastEvent.EnableMonitorStream = "false";
            }

            YoutubeStream result = null;
            // Seconds to milliseconds, for example 0 stays 0 and 5 becomes 5000.
            delay = delay * 1000;

            DateTime start;
            if (!DateTime.TryParse(broadcastEvent.ScheduledStartTime, out start))
            {
                return null;
            }
            DateTime end;
            if (!DateTime.TryParse(broadcastEvent.ScheduledEndTime, out end))
            {
                // For example, a start of 20:00 with no readable end gets an end of 21:00.
                end = start.AddHours(1);
            }

            broadcastEvent.ScheduledStartTime = start.ToUniversalTime().ToString("o");
            broadcastEvent.ScheduledEndTime = end.ToUniversalTime().ToString("o");

            try
            {
                if (string.IsNullOrEmpty(broadcastEvent.Id))
                {
                    // bool.Parse throws for null or any text other than true or false in
                    // EnableDvr, EnableEmbed or RecordFromStart; the catch below turns that into a
                    // null result. A failed insert leaves Id null, and CreateStream then returns
                    // null for the empty event id.
                    var id = InsertBroadcast(token, broadcastEvent.Title, start.ToUniversalTime(), end.ToUniversalTime(),broadcastEvent.PrivacyStatus,
                        broadcastEvent.Description,
                        false,
                        delay,
                        bool.Parse(broadcastEvent.EnableDvr),
                        false,
                        bool.Parse(broadcastEvent.EnableEmbed),
                        bool.Parse(broadcastEvent.RecordFromStart),
                        false, "", "", resolution);

                    broadcastEvent.Id = id;
                    result = CreateStream(token, resolution, id,false);
                }
                else if (string.IsNullOrEmpty(broadcastEvent.BoundStreamId))
                {
                    result = CreateStream(token, resolution, broadcastEvent.Id, false);
                }
                else if (!string.IsNullOrEmpty(broadcastEvent.BoundStreamId))
                {
                    YoutubeStream ys = GetStream(token, broadcastEvent.BoundStreamId);
                    if (ys != null)
                    {
                        result = ys;
                    }
                }

                // The Status of the object from LastGameTitleInfo is overwritten with the
                // broadcast title before being set, stored in Title and announced.
                GameTitleInfo currentGameInfo = FPSService.Instance.LastGameTitleInfo;
                currentGameInfo.Status = broadcastEvent.Title;
                await SingletonBase<FPSService>.Instance.SetStreamingTitle(gameName, currentGameInfo);
                Title = currentGameInfo;
                await SingletonBase<FPSService>.Instance.NotifyCurrentGameTitleInfo();
                if (result == null)
                {
                    return null;
                }
                // The bind result is ignored; the stream is returned and the event remembered
                // either way.
                BindEventToStream(token, broadcastEvent.Id, result.id);
                currentBroadcastEvent = broadcastEvent;
                return result;

            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("Youtube StartBroadcastEvent ex:" + ex, true);
                return null;
            }
        }

        /// <summary>
        /// Sends times in round-trip format and booleans as lowercase "true"/"false", with null
        /// tags or category sent as empty strings. Returns the new broadcast id, or null when the
        /// token is empty or no id came back.
        /// </summary>
        private string InsertBroadcast(string accessToken, string title, DateTime scheduledStartTime,
            DateTime scheduledEndTime,string privacyStatus,string description, bool enableMonitorStream, int broadcastStreamDelayMs, bool enableDvr,
            bool enableContentEncryption, bool enableEmbed, bool recordFromStart,
            bool startWithSlate, string tags, string categoryId, Ixtelin.GameCaster.Common.Capture.Resolution resolution)
        {
            string id = null;
            if (!string.IsNullOrEmpty(accessToken))
            {
                var item = new XSplitServicesQuery();
                item["access_token"] = accessToken;
                item["title"] = title;
                item["scheduledStartTime"] = scheduledStartTime.ToString("o");
                item["scheduledEndTime"] = scheduledEndTime.ToString("o");
                item["privacyStatus"] = privacyStatus;
                item["description"] = description;
                item["enableMonitorStream"] = enableMonitorStream.ToString().ToLower();
                item["broadcastStreamDelayMs"] = broadcastStreamDelayMs.ToString();
                item["enableDvr"] = enableDvr.ToString().ToLower();
                item["enableContentEncryption"] = enableContentEncryption.ToString().ToLower();
                item["enableEmbed"] = enableEmbed.ToString().ToLower();
                item["recordFromStart"] = recordFromStart.ToString().ToLower();
                item["startWithSlate"] = startWithSlate.ToString().ToLower();
                item["tags"] = tags ?? "";
                item["categoryId"] = categoryId ?? "";

                XSplitServicesQuery queryResult = item.QuerySync("youtube", "InsertBroadcast");
                id = queryResult.TryGetProperty("id");

                if (string.IsNullOrEmpty(id))
                {
                    var message = queryResult.TryGetProperty("responseContent");
                    var error = queryResult.TryGetProperty("error");
                    FPSService.Instance.PrintLog(string.Format("DeleteStream error:{0}------------conent:{1}", error, message));
                    return null;
                }

            }
            return id;
        }

        /// <summary>
        /// Runs on a pool thread and returns false when no broadcast is active, the title is null
        /// or it is already the broadcast's title. Otherwise the local event's Title is changed
        /// before the full broadcast is sent, so it stays changed even if the request fails.
        /// </summary>
        internal Task<NetworkResult<bool>>UpdateBroadcastTitle(string accessToken, string title)
        {
            return Task.Run(() =>
            {
                if (currentBroadcastEvent == null || title == null || currentBroadcastEvent.Title == title)
                {
                    return new NetworkResult<bool>(false);
                }
                currentBroadcastEvent.Title = title;
                return UpdateBroadcast(accessToken, currentBroadcastEvent);
            });
        }

        /// <summary>
        /// Sends the whole broadcast, not just the title; a default broadcast sends empty schedule
        /// times. It returns true whenever no exception occurs, even with an empty token or when no
        /// id comes back, which is only logged. An exception gives false, with the second argument
        /// set when the error is a network error.
        /// </summary>
        private NetworkResult<bool> UpdateBroadcast(string accessToken, YoutubeBroadcastEvent broadecastEvent,
            int broadcastStreamDelayMs = 0, bool enableContentEncryption = false,
            bool startWithSlate = false, string tags = "", string categoryId = "")
        {

            try
            {
                if (!string.IsNullOrEmpty(accessToken))
                {
                    var item = new XSplitServicesQuery();
                    item["access_token"] = accessToken;
                    item["title"] = broadecastEvent.Title;
                    item["id"] = broadecastEvent.Id;
                    item["scheduledStartTime"] = broadecastEvent.IsDefault?"":broadecastEvent.ScheduledStartTime;
                    item["scheduledEndTime"] = broadecastEvent.IsDefault ? "" : broadecastEvent.ScheduledEndTime;
                    item["enableMonitorStream"] = broadecastEvent.EnableMonitorStream.ToString().ToLower();
                    item["privacyStatus"] = broadecastEvent.PrivacyStatus;
                    item["description"] = broadecastEvent.Description;
                    item["broadcastStreamDelayMs"] = broadcastStreamDelayMs.ToString();
                    item["enableDvr"] = broadecastEvent.EnableDvr.ToString().ToLower();
                    item["enableContentEncryption"] = enableContentEncryption.ToString().ToLower();
                    item["enableEmbed"] = broadecastEvent.EnableEmbed.ToString().ToLower();
                    item["recordFromStart"] = broadecastEvent.RecordFromStart.ToString().ToLower();
                    item["startWithSlate"] = startWithSlate.ToString().ToLower();
                    item["tags"] = tags ?? "";
                    item["categoryId"] = categoryId ?? "";

                    XSplitServicesQuery queryResult = item.QuerySync("youtube", "UpdateBroadcast");
                    var id = queryResult.TryGetProperty("id");
                    if (string.IsNullOrEmpty(id))
                    {
                        var message = queryResult.TryGetProperty("responseContent");
                        var error = queryResult.TryGetProperty("error");
                        FPSService.Instance.PrintLog(string.Format("DeleteStream error:{0}------------conent:{1}", error, message));
                    }
                }
                return new NetworkResult<bool>(true);
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog(string.Format("UpdateYoutubuBroadcast Ex :{0}",ex),true);
                if (StaticExtend.IsNetWorkError(ex))
                {
                    return new NetworkResult<bool>(false, true);
                }
                return new NetworkResult<bool>(false);
            }
        }

        /// <summary>
        /// True only when the token is non-empty and the response carries an id.
        /// </summary>
        private bool BindEventToStream(string accessToken, string eventId, string streamId)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(accessToken))
            {
                var item = new XSplitServicesQuery();
                item["access_token"] = accessToken;
                item["id"] = eventId;
                item["streamId"] = streamId;
                XSplitServicesQuery queryResult = item.QuerySync("youtube", "BindBroadcast");
                var resultId = queryResult.TryGetProperty("id");
                result = !string.IsNullOrEmpty(resultId);
            }
            return result;
        }

        /// <summary>
        /// Returns null for an empty event id, and when the token is empty or the insert returns no
        /// id. The title is a fixed prefix plus the Resolution name and event id, for example "...
        /// Resolution720p abc" for event "abc"; StopBroadcast relies on that trailing id. With
        /// tryToReuse, a listed stream with the same title is reused unless its status is empty,
        /// "active", "created" or "error".
        /// </summary>
        private YoutubeStream CreateStream(string accessToken,
            Ixtelin.GameCaster.Common.Capture.Resolution resolution, string eventId, bool tryToReuse)
        {
            if (string.IsNullOrEmpty(eventId))
            {
                return null;
            }
            YoutubeStream stream = null;
            if (!string.IsNullOrEmpty(accessToken))
            {
                var title = string.Format("Ixtelin Cortex Autogenerated Stream {0} {1}", resolution, eventId);
                if (tryToReuse)
                {
                    var streams = GetAllStream(accessToken);
                    stream = streams == null ? null : streams.Find((i) =>
                    {
                        return title.Equals(i.title, StringComparison.InvariantCultureIgnoreCase);
                    });
                    if (stream != null)
                    {
                        var invalidStatus = new List<string>() { "active", "created", "error" };
                        if (string.IsNullOrEmpty(stream.streamStatus) || invalidStatus.Contains(stream.streamStatus, StringComparer.InvariantCultureIgnoreCase))
                        {
                            stream = null;
                        }
                    }
                }
                if (stream == null)
                {
                    var item = new XSplitServicesQuery();
                    item["access_token"] = accessToken;
                    item["title"] = title;
                    
                    if (resolution == Resolution.Resolution540p)
                    {
                        resolution = Resolution.Resolution480p;
                    }

                    // The format follows Transfer, so for example 720p with manual settings at 60
                    // FPS is sent as "720p_hfr". The inserted stream is then fetched again to fill
                    // all its fields.
                    item["format"] = Transfer(resolution);
                    item["ingestionType"] = "";
                    item["description"] = "";

                    XSplitServicesQuery queryResult = item.QuerySync("youtube", "InsertStream");
                    var resultId = queryResult.TryGetProperty("id");
                    if (string.IsNullOrEmpty(resultId))
                    {
                        var message = queryResult.TryGetProperty("responseContent");
                        FPSService.Instance.PrintLog("InsertStream error:" + message, true);
                        return null;
                    }
                    stream = GetStream(accessToken, resultId);
                }
            }
            return stream;
        }

        /// <summary>
        /// Lowercases the enum name and strips "resolution", so Resolution1080p becomes "1080p".
        /// With checkFps, manual settings and 60 FPS, "_hfr" is added for 720p and anything at or
        /// above 1080p in enum order, while 480p at 60 FPS stays "480p".
        /// </summary>
        private string Transfer(Ixtelin.GameCaster.Common.Capture.Resolution resolution, bool checkFps = true)
        {
            string resolutionResult = resolution.ToString().ToLower().Replace("resolution", "");
            var streamingConfig = FPSConfigManager.AllConfig.StreamingConfig;
            if (checkFps && streamingConfig.UseAutomaticSetting == false && streamingConfig.FPS == 60 )
            {
                if (resolution >= Resolution.Resolution1080p || resolution == Resolution.Resolution720p )
                    {
                        resolutionResult += "_hfr";
                    }
            }
            return resolutionResult;
        }
        /// <summary>
        /// Strips "_hfr", lowercases, and compares with each enum value's plain name. For example
        /// "720p_hfr" maps to Resolution720p, while an empty or unknown format gives null.
        /// </summary>
        private Resolution? Transfer(string resolution)
        {
            if (string.IsNullOrEmpty(resolution))
            {
                return null;
            }
            foreach (var name in Enum.GetNames(typeof(Resolution)))
            {
                Resolution value;
                if (Enum.TryParse<Resolution>(name, out value))
                {
                    if (resolution.Replace("_hfr", "").ToLower() == Transfer(value, false))
                    {
                        return value;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Lists streams with mine "true" only when no id is given, and copies index-1 properties
        /// into the stream using the property names unchanged. Any exception-free response yields a
        /// stream object, even if its fields are empty; only an exception returns null.
        /// </summary>
        private YoutubeStream GetStream(string accessToken, string streamId)
        {
            try
            {
                var item = new XSplitServicesQuery();
                item["mine"] = string.IsNullOrEmpty(streamId) ? "true" : "false";
                item["access_token"] = accessToken;
                item["id"] = streamId ?? "";
                item["maxResults"] = "";
                item["pageToken"] = "";
                item["default"] = "";
                XSplitServicesQuery queryResult = item.QuerySync("youtube", "ListStreams");
                var resultString = queryResult.TryGetProperty("result_count");
                var totalString = queryResult.TryGetProperty("total");
                uint total;
                uint.TryParse(totalString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out total);
                uint each;
                uint.TryParse(resultString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out each);
                var stream = new YoutubeStream();
                foreach (var prop in typeof(YoutubeStream).GetProperties(BindingFlags.Public | BindingFlags.Instance).ToList())
                {
                    var value = queryResult.TryGetProperty(string.Format("{0}{1}", prop.Name, 1));
                    prop.SetValue(stream, value);
                }
                return stream;
            }
            catch(Exception ex)
            {
                FPSService.Instance.PrintLog("Youtube GetStream Ex:" + ex,true);
                return null;
            }
        }

        /// <summary>
        /// Pages through the user's streams 50 at a time, with the same continuation rule as
        /// GetBroadcasts, filling each stream from numbered properties. Returns null when the token
        /// is empty or no stream is listed.
        /// </summary>
        private List<YoutubeStream> GetAllStream(string accessToken, bool useCache = true)
        {
            if (useCache && cacheAllStream.Count > 0)
            {
                return cacheAllStream;
            }
            List<YoutubeStream> result = null;
            if (!string.IsNullOrEmpty(accessToken))
            {
                int eachSize = 50;
                string pageToken = null;

                do
                {
                    var item = new XSplitServicesQuery();
                    item["mine"] = "true";
                    item["access_token"] = accessToken;
                    item["id"] = "";
                    item["maxResults"] = eachSize.ToString();
                    item["pageToken"] = pageToken ?? "";
                    item["default"] = "";
                    XSplitServicesQuery queryResult = item.QuerySync("youtube", "ListStreams");
                    var resultString = queryResult.TryGetProperty("result_count");
                    var totalString = queryResult.TryGetProperty("total");
                    uint total;
                    uint.TryParse(totalString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out total);
                    uint each;
                    uint.TryParse(resultString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out each);
                    for (uint i = 0; i < each; i++)
                    {
                        var stream = new YoutubeStream();
                        foreach (var prop in typeof(YoutubeStream).GetProperties(BindingFlags.Public | BindingFlags.Instance).ToList())
                        {
                            var value = queryResult.TryGetProperty(string.Format("{0}{1}", prop.Name, i + 1));
                            prop.SetValue(stream, value);
                        }
                        if (result == null)
                        {
                            result = new List<YoutubeStream>();
                        }
                        result.Add(stream);
                    }
                    if (total > eachSize && each == eachSize)
                    {
                        pageToken = queryResult.TryGetProperty("nextPageToken");
                    }
                    else
                    {
                        pageToken = null;
                    }
                } while (string.IsNullOrEmpty(pageToken) == false);
            }
            return result;
        }

        /// <summary>
        /// Runs on a pool thread and returns null, not a tuple, for missing or wrong-typed data. A
        /// title different from the URL of the form "Success code=XYZ&amp;..." or "Success
        /// ...&amp;code=XYZ&amp;..." yields ("XYZ", true); the code ends at the next '&amp;' or at
        /// the end of the title. A particular host in the URL or an access-denied title yields
        /// (null, true), and anything else (null, false).
        /// </summary>
        public Task<Tuple<string, bool>> GetAuthCode(object data)
        {
            return Task.Run<Tuple<string, bool>>(() =>
            {
                if (data == null)
                {
                    return null;
                }
                var para = data as StreamingLoginParameter; 
                if  (para ==null)
                {
                    return null;
                }
                string url = para.Url;
                string title = para.Title;
                if (!string.IsNullOrEmpty(url))
                {
                    if (url!=title && title!=null)
                    {
                        if (title.StartsWith("Success code=") || (title.StartsWith("Success ") && title.IndexOf("&code=") > -1))
                        {
                            var prefixLength = title.StartsWith("Success code=") ? (title.IndexOf("Success code=") + string.Format("Success code=").Length) : (title.IndexOf("&code=") + string.Format("&code=").Length);
                            if (prefixLength > -1)
                            {
                                var other = title.IndexOf("&", prefixLength);
                                var codeLength = (other > -1 ? other : title.Length) - prefixLength;
                                return new Tuple<string, bool>(title.Substring(prefixLength, codeLength), true);
                            }
                        }
                    }
                }
                if (url.Contains("www.vendorhome.example") || (para.Title!=null && para.Title.Contains("Denied error=access_denied")))
                {
                    return new Tuple<string, bool>(null, true);
                }
                return new Tuple<string, bool>(null, false);

            });
        }

        /// <summary>
        /// Works only for YouTube credentials. It asks the service for the OAuth URI using an
        /// out-of-band redirect URI and returns the "uri" property; any exception yields null.
        /// </summary>
        public string GetLoginUrl(StreamAuthorizationInfo para)
        {
            try
            {
                if (para is YoutubeAuthorizationInfo == false)
                {
                    return null;
                }
                var itemsQuery = new XSplitServicesQuery();
                streamServiceMgr = new XSplitServicesMgr();
                streamServiceMgr.Configuration = FPSService.Instance.XConfiguration;
                itemsQuery["client_id"] = "YOUR_YOUTUBE_CLIENT_ID";
                itemsQuery["redirect_uri"] = "urn:ietf:wg:oauth:2.0:oob";
                itemsQuery["scope"] = "";
                itemsQuery["approval_prompt"] = "";
                itemsQuery["access_type"] = "";
                itemsQuery["state"] = "";
                var queryResult = itemsQuery.QuerySync("youtube", "GetOAuthUri");
                var url = queryResult["uri"];
                return url;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Exchanges the code, taken from parameter.ToString(), for tokens, and copies them into a
        /// YoutubeInfo without checking whether they are present. A null parameter gives an empty
        /// result, and exceptions are logged and mapped the same way as in GetUserInfo.
        /// </summary>
        [Obsolete]
        public Task<NetworkResult<YoutubeInfo>> GetAccountInfoAsync(object parameter, string youtubeClientId, string youtubeSecret, string youtubeRedirect)
        {
            return Task.Run(() =>
            {
                string code = null;

                if (parameter == null)
                {
                    return new NetworkResult<YoutubeInfo>();
                }
                try
                {
                    code = parameter.ToString();
                    var item = new XSplitServicesQuery();
                    item["client_id"] = youtubeClientId;
                    item["client_secret"] = youtubeSecret;
                    item["redirect_uri"] = youtubeRedirect;
                    item["code"] = code;
                    XSplitServicesQuery queryResult = item.QuerySync("youtube", "GetOAuthInfo");
                    var result = queryResult["json"];
                    var http = queryResult["responseContent"];
                    var accessToken = queryResult["access_token"];
                    var expiresIn = queryResult["expires_in"];
                    var tokenType = queryResult["token_type"];
                    var refreshToken = queryResult["refresh_token"];
                    YoutubeInfo info = new YoutubeInfo()
                    {
                        AccessToken = accessToken,
                        ExpiresIn = expiresIn,
                        RefreshToken = refreshToken,
                        TokenType = tokenType
                    };
                    return new NetworkResult<YoutubeInfo>(info);
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog("Youtube GetAccountInfo Ex:" + ex,true);
                    if (StaticExtend.IsNetWorkError(ex))
                    {
                        return new NetworkResult<YoutubeInfo>(null,true);
                    }
                    return new NetworkResult<YoutubeInfo>();
                }

            });
        }

        /// <summary>
        /// Chat is not supported by this wrapper: initialisation, closing and sending all complete
        /// with false.
        /// </summary>
        public Task<bool> InitChatAsync(StreamAuthorizationInfo para)
        {
            return Task.Run(() =>
            {
                return false;
            });
        }

        public Task CloseChatAsync()
        {

            return Task.Run(() =>
            {
                return false;
            });
        }

        public Task<bool> SendChatMessageAsync(string msg)
        {

            return Task.Run(() =>
            {
                return false;
            });
        }


        /// <summary>
        /// Only checks that a token is present; no service call is made, unlike CanDoLiveStream.
        /// </summary>
        public bool CanStreaming(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken))
            {
                return false;
            }

            return true;
        }

    }
}
