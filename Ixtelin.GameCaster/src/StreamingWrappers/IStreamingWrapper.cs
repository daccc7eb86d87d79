/*
 * Contract for a streaming platform wrapper: start and stop a stream for a game, set the stream
 * title, build a login URL, and open, close and send to chat. Most calls take a
 * StreamAuthorizationInfo. The customParameter argument carries platform-specific data and
 * defaults to null.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Stream;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;
using System;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.StreamingWrappers
{
    public interface IStreamingWrapper
    {
        string ShareLink { get; }
        StreamingPlatform Plaform { get; }

        Task<StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, StreamAuthorizationInfo para, object customParameter = null);

        Task<bool> StopStreamingAsync();

        Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo info, StreamAuthorizationInfo para);

        String GetLoginUrl(StreamAuthorizationInfo info);
        Task<bool> InitChatAsync(StreamAuthorizationInfo para);
        Task CloseChatAsync();
        Task<bool> SendChatMessageAsync(string msg);

    }
}
