using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.HtmlTemplates;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Common.Wrappers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.GoogleJson;
using Ixtelin.GameCaster.Models.GoogleJson.YoutubeLiveStreaming;
using Ixtelin.GameCaster.Models.InGame;
using Ixtelin.GameCaster.Http;
using Ixtelin.GameCaster.Http.GoogleOAuth2.v3;
using Ixtelin.GameCaster.Http.GoogleOAuth2.v4;
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Models.GoogleJson.V3Accessinfo;
using Ixtelin.GameCaster.Models.GoogleJson.YoutubeLiveStreaming.Common;
using Thumbnail = Ixtelin.GameCaster.Models.GoogleJson.YoutubeLiveStreaming.Common.Thumbnail;
using Ixtelin.GameCaster.Models.YoutubeChat;

namespace Ixtelin.GameCaster.StreamingWrappers
{
    /// <summary>
    /// One implementation per platform. Start and title calls take the stored authorization, and
    /// customParameter carries platform-specific data such as a YouTube broadcast event.
    /// </summary>
    public interface IStreamingWrapper
    {
        string ShareLink { get; }
        /// <summary>
        /// The member name is spelled Plaform, and implementers must use it as spelled.
        /// </summary>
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
