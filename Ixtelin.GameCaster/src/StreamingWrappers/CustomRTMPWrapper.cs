/*
 * Streams to a user-supplied RTMP endpoint through the XSplit game-caster engine.
 * StartStreamingAsync accepts only a CustomAuthorizationInfo with an RTMP URL. SetStreamingInfo
 * writes the stream key, URL and share URL into the engine's custom streaming properties, the
 * share URL is recorded, and streaming then starts into the configured video save directory.
 * Plaform is virtual so derived wrappers can reuse this flow under another platform, while the
 * chat, title, login and auth-code members are stubs.
 */
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.StreamingWrappers
{
    [Export(typeof(IStreamingWrapper))]
    
    public class CustomRTMPWrapper : IStreamingWrapper
    {
        public virtual StreamingPlatform Plaform { get { return StreamingPlatform.CustomRTMP; } }

        public string ShareLink { get; private set; }

        public Task CloseChatAsync()
        {
            return Task.Run(()=> 
            {
                return;
            });
        }

        public void Deauthorize()
        {
        }

        /// <summary>
        /// Always yields a null value, because this wrapper has no login flow that could produce an
        /// auth code.
        /// </summary>
        public Task<NetworkResult<Tuple<string, bool>>> GetAuthCodeAsync(StreamingLoginParameter parameter)
        {
            return Task.Run(()=> 
            {
                return new NetworkResult<Tuple<string, bool>>(null,false);
            });
        }

        public string GetLoginUrl(StreamAuthorizationInfo info)
        {
            return null;
        }

        public Task<bool> InitChatAsync(StreamAuthorizationInfo para)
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

        public Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo info, StreamAuthorizationInfo para)
        {
            return Task.Run(() =>
            {
                return new NetworkResult<bool>(false, false);
            });
        }

        public async Task<StartStreamingResult> StartStreamingAsync(
            XsplitGame xsplitGame,
            StreamAuthorizationInfo para,
            object customParameter = null)
        {
            var param = para as CustomAuthorizationInfo;
            // Without an RTMP URL the call is reported like an expired token, and the engine is
            // left untouched.
            if (param == null || string.IsNullOrEmpty(param.RtmpURL))
            {
                return StartStreamingResult.TokenExpired;
            }
            // The engine properties are written before streaming starts, and an empty ShareURL is
            // " " by the time the next line copies it into ShareLink.
            await SetStreamingInfo(param);
            this.ShareLink = param.ShareURL;

            var fpsConfigInstance = FPSConfigManager.AllConfig;
            var CommonConfigs = fpsConfigInstance.CommonConfig;
            // True from the engine means Success and false means Failure, regardless of what
            // SetStreamingInfo wrote.
            if (await XSplitGameCasterEx.Instance.StartStreaming(xsplitGame, CommonConfigs.VideoSaveDir))
            {
                return StartStreamingResult.Success;
            }
            return StartStreamingResult.Failure;
        }

        internal async Task SetStreamingInfo(CustomAuthorizationInfo info)
        {
            if (info == null)
            {
                return;
            }
            // The single-space placeholder lets the non-empty check below pass when no share URL
            // was given. It is written back into the caller's info object.
            if (string.IsNullOrEmpty(info.ShareURL))
            {
                info.ShareURL = " ";
            }
            // With an empty StreamKey none of the four properties are written, yet
            // StartStreamingAsync still goes on to start streaming.
            if (!string.IsNullOrEmpty(info.StreamKey) &&
                !string.IsNullOrEmpty(info.RtmpURL) &&
                !string.IsNullOrEmpty(info.ShareURL))
            {
                await XSplitGameCasterEx.Instance.
                    SetGamecasterProperty("streaming\\service-name", "custom");
                await XSplitGameCasterEx.Instance.
                    SetGamecasterProperty("streaming\\custom\\streamname", info.StreamKey);
                await XSplitGameCasterEx.Instance.
                    SetGamecasterProperty("streaming\\custom\\rtmpurl", info.RtmpURL);
                await XSplitGameCasterEx.Instance.
                    SetGamecasterProperty("streaming\\custom\\sharelink", info.ShareURL);
            }
        }

        public async Task<bool> StopStreamingAsync()
        {
            return await XSplitGameCasterEx.Instance.StopStreamingAsync();
        }
    }
}
