/*
 * Starts a Twitch stream by querying the "twitch" service for the channel's stream key and URL,
 * then for the best ingest, and turning the ingest's URL template into a plain RTMP address. These
 * values and a share link go into the engine's custom target before the engine is started. An
 * "Unauthorized" channel answer maps to TokenExpired, while other gaps and any exception map to
 * Failure. Titles are set through the same blocking Query helper, run on the thread pool, and come
 * back as a NetworkResult that flags network errors. Chat uses one TwitchChatHelper held in a
 * field, replaced on each InitChatAsync and cleared before it is stopped.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using XSplitServicesFrameworkLib;

namespace Ixtelin.GameCaster.StreamingWrappers
{
    /// <summary>
    /// Streams to Twitch: the channel's stream key and the best ingest come from the "twitch"
    /// service, the engine pushes to them as a custom RTMP target; chat runs over TwitchChatHelper.
    /// </summary>
    [Export(typeof(IStreamingWrapper))]
    public class TwitchWrapper : IStreamingWrapper
    {
        private TwitchChatHelper chatHelper;

        public string ShareLink { get; private set; }

        public StreamingPlatform Plaform { get { return StreamingPlatform.Twitch; } }

        /// <summary>
        /// Builds a service query that always carries the account's client id and token (null
        /// becomes empty) plus extra name/value pairs given flat in parameters, then runs it
        /// synchronously and returns the answer.
        /// </summary>
        private static XSplitServicesQuery Query(TwitchAuthorizationInfo info, string method, params string[] parameters)
        {
            var query = new XSplitServicesQuery();
            query["client_id"] = info.ClientId ?? string.Empty;
            query["access_token"] = info.OauthToken ?? string.Empty;
            // Pairs are read two at a time: ("count","1") sets query["count"] = "1". With three
            // elements, i=0 takes the first pair and i=2 fails 3 < 3, so an unpaired trailing
            // element is ignored.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                query[parameters[i]] = parameters[i + 1];
            }
            // QuerySync blocks the calling thread, which is why every caller here wraps Query in
            // Task.Run.
            return query.QuerySync("twitch", method);
        }

        public async Task<StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, StreamAuthorizationInfo para, object customParameter = null)
        {
            var info = para as TwitchAuthorizationInfo;
            if (info == null || string.IsNullOrEmpty(info.OauthToken))
            {
                return StartStreamingResult.TokenExpired;
            }
            string streamKey, channelUrl, rtmpUrl;
            try
            {
                // Run on the thread pool so the blocking query does not hold the caller's thread.
                var channel = await Task.Run(() => Query(info, "GetChannel"));
                streamKey = channel.TryGetProperty("stream_key");
                channelUrl = channel.TryGetProperty("url");
                // Without a stream key nothing can be pushed; only an explicit "Unauthorized"
                // response code is treated as an expired sign-in.
                if (string.IsNullOrEmpty(streamKey))
                {
                    return channel.TryGetProperty("responseCode") == "Unauthorized" ? StartStreamingResult.TokenExpired : StartStreamingResult.Failure;
                }
                // "count" = "1" asks for a single ingest, whose template is read from the key
                // "url_template1".
                var ingest = await Task.Run(() => Query(info, "GetBestIngest", "count", "1"));
                // Removing the "{stream_key}" placeholder leaves the base address, since the key
                // goes separately into streamname. A missing template stays null through ?. and
                // fails the check below.
                rtmpUrl = ingest.TryGetProperty("url_template1")?.Replace("{stream_key}", string.Empty);
                if (string.IsNullOrEmpty(rtmpUrl))
                {
                    return StartStreamingResult.Failure;
                }
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("Twitch StartStreaming Ex:" + ex, true);
                return StartStreamingResult.Failure;
            }
            // The channel's own URL is preferred, and one is built from the account name only when
            // the channel gave none.
            this.ShareLink = channelUrl ?? string.Format("https://www.twitch.tv/{0}", info.AccoutName);
            var engine = XSplitGameCasterEx.Instance;
            await engine.SetGamecasterProperty("streaming\\service-name", "custom");
            await engine.SetGamecasterProperty("streaming\\custom\\streamname", streamKey);
            await engine.SetGamecasterProperty("streaming\\custom\\rtmpurl", rtmpUrl);
            await engine.SetGamecasterProperty("streaming\\custom\\sharelink", this.ShareLink);

            if (await engine.StartStreaming(xsplitGame, FPSConfigManager.AllConfig.CommonConfig.VideoSaveDir))
            {
                return StartStreamingResult.Success;
            }
            return StartStreamingResult.Failure;
        }

        public async Task<bool> StopStreamingAsync()
        {
            return await XSplitGameCasterEx.Instance.StopStreamingAsync();
        }

        public Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo info, StreamAuthorizationInfo para)
        {
            // The whole update runs on the thread pool because Query blocks.
            return Task.Run(() =>
            {
                var account = para as TwitchAuthorizationInfo;
                if (account == null || info == null)
                {
                    // The second constructor argument is the network-error flag (see the catch
                    // below), so a wrong account or a null info reports a plain failure.
                    return new NetworkResult<bool>(false, false);
                }
                try
                {
                    // An empty delay leaves the channel's delay as it is (the engine delays the stream itself).
                    var answer = Query(account, "UpdateChannel", "channel_name", account.AccoutName ?? string.Empty, "status", info.Status ?? string.Empty, "game", info.GameName ?? string.Empty, "delay", string.Empty);
                    // Success only when the response code is exactly "OK"; any other answer is a
                    // non-network failure.
                    return new NetworkResult<bool>(answer.TryGetProperty("responseCode") == "OK", false);
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog("Twitch SetTitle Ex:" + ex, true);
                    // The exception decides whether the failure is marked as a network error.
                    return new NetworkResult<bool>(false, ex.IsNetWorkError());
                }
            });
        }

        public string GetLoginUrl(StreamAuthorizationInfo info)
        {
            // No login address is given for Twitch; callers receive null.
            return null;
        }

        public async Task<bool> InitChatAsync(StreamAuthorizationInfo para)
        {
            var info = para as TwitchAuthorizationInfo;
            if (info == null)
            {
                return false;
            }
            await CloseChatAsync();
            chatHelper = new TwitchChatHelper(info);
            // Unlike Hitbox, Start takes the channel name and is awaited.
            return await chatHelper.Start(info.AccoutName);
        }

        public async Task CloseChatAsync()
        {
            // The same take-and-clear step as before; an exception from Stop is logged with its
            // message and swallowed, so both closing and InitChatAsync (which closes first) carry
            // on.
            var helper = chatHelper;
            chatHelper = null;
            if (helper != null)
            {
                try
                {
                    await helper.Stop();
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog("Twitch CloseChat Ex:" + ex.Message);
                }
            }
        }

        public Task<bool> SendChatMessageAsync(string msg)
        {
            var helper = chatHelper;
            // With no helper the send reports false rather than throwing.
            return helper == null ? Task.FromResult(false) : helper.SendMessage(msg);
        }
    }
}
