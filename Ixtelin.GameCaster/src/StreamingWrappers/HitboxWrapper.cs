/*
 * Starts a Hitbox stream by checking the sign-in token, fetching the account's ingest address and
 * stream path, writing them with a share link into the engine's custom RTMP target, and then
 * starting the engine. A missing token or an incomplete ingest answer both report TokenExpired;
 * only a failed engine start reports Failure. Chat runs through one HitboxChatHelper held in a
 * field: InitChatAsync closes any earlier helper first, CloseChatAsync clears the field before
 * stopping it, and sending with no helper yields false.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.StreamingWrappers
{
    /// <summary>
    /// Streams to Hitbox: the stream key and the best ingest come from the "hitbox" service
    /// (HitboxApiWrapper), the engine pushes to them as a custom RTMP target; chat runs over
    /// HitboxChatHelper.
    /// </summary>
    [Export(typeof(IStreamingWrapper))]
    public class HitboxWrapper : IStreamingWrapper
    {
        private HitboxChatHelper chatHelper;

        public string ShareLink { get; private set; }

        public StreamingPlatform Plaform { get { return StreamingPlatform.Hitbox; } }

        public async Task<StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, StreamAuthorizationInfo para, object customParameter = null)
        {
            var info = para as HitboxAuthorizationInfo;
            // A StreamAuthorizationInfo of another platform casts to null and is reported the same
            // way as an empty token.
            if (info == null || string.IsNullOrEmpty(info.Token))
            {
                return StartStreamingResult.TokenExpired;
            }
            var ingest = await HitboxApiWrapper.GetUserStreamingest(info.AccoutName, info.Token);
            // Any missing part of the ingest answer is reported as TokenExpired rather than
            // Failure.
            if (ingest == null || string.IsNullOrEmpty(ingest.StreamDefaultIngestUrl) || string.IsNullOrEmpty(ingest.StreamPath))
            {
                return StartStreamingResult.TokenExpired;
            }
            this.ShareLink = string.Format("http://www.hitbox.tv/{0}", info.AccoutName);
            var engine = XSplitGameCasterEx.Instance;
            // The target is switched to "custom" first; the next three keys then fill it with the
            // stream path, ingest URL and share link, all before StartStreaming runs.
            await engine.SetGamecasterProperty("streaming\\service-name", "custom");
            await engine.SetGamecasterProperty("streaming\\custom\\streamname", ingest.StreamPath);
            await engine.SetGamecasterProperty("streaming\\custom\\rtmpurl", ingest.StreamDefaultIngestUrl);
            await engine.SetGamecasterProperty("streaming\\custom\\sharelink", this.ShareLink);

            // The configured video save folder is passed along with the game; the engine's boolean
            // answer alone decides Success or Failure.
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
            // A null info sends null status and game; an account of another platform reaches
            // UpdateTitle as null.
            return HitboxApiWrapper.UpdateTitle(para as HitboxAuthorizationInfo, info?.Status, info?.GameName);
        }

        public string GetLoginUrl(StreamAuthorizationInfo info)
        {
            return HitboxApiWrapper.GetLoginUrl();
        }

        public async Task<bool> InitChatAsync(StreamAuthorizationInfo para)
        {
            var info = para as HitboxAuthorizationInfo;
            if (info == null)
            {
                return false;
            }
            // The previous helper is stopped before a new one replaces it, so two chat connections
            // never run from this wrapper at once.
            await CloseChatAsync();
            chatHelper = new HitboxChatHelper(info);
            return chatHelper.Start();
        }

        public async Task CloseChatAsync()
        {
            // The field is taken and cleared before awaiting Stop, so a second call made meanwhile
            // finds null and does not stop the same helper twice.
            var helper = chatHelper;
            chatHelper = null;
            if (helper != null)
            {
                await helper.Stop();
            }
        }

        public Task<bool> SendChatMessageAsync(string msg)
        {
            // Reading the field once means a CloseChatAsync that clears it between the check and
            // the call cannot cause a null reference.
            var helper = chatHelper;
            return helper == null ? Task.FromResult(false) : helper.SendChatMessage(msg);
        }
    }
}
