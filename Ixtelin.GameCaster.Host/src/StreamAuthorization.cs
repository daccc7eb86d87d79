/*
 * Provides one StreamAuthorization subclass per streaming platform, and each forwards its work to
 * the shared main view model, which asks the client. Authorize requests a login for its platform;
 * when the client returns data, that data is imported into the platform's info type and cached.
 * IsValid converts the given info, asks the client to validate it, and caches the converted reply.
 * A null reply gives false and leaves the previous cache as it was. Deauthorize only forwards to
 * the client and does not clear CacheInfo. Douyu and PandaTV both use CustomAuthorizationInfo.
 */
using Ixtelin.GameCaster.Common.Stream;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Host
{
    /// <summary>
    /// Passes StreamingPlatform.Twitch directly in each call. The later classes hold their platform
    /// in a field instead.
    /// </summary>
    internal class TwitchAuthorization : StreamAuthorization
    {
        public override StreamAuthorizationInfo CacheInfo { get; set; } = null;

        public override async Task<bool> Authorize(bool isInGame)
        {
            // isInGame is passed through unchanged. The awaited reply is either client data or
            // null.
            var data = await ViewModel.MainViewModel.Instance.ToClientStreamAuthorize(isInGame, StreamingPlatform.Twitch);
            TwitchAuthorizationInfo info = new TwitchAuthorizationInfo();
            info.ImportData(data);
            // Only a non-null reply counts as success. On null, the method returns false and any
            // earlier CacheInfo is kept.
            if (data != null)
            {
                CacheInfo = info;
                return true;
            }
            return false;
        }

        public override Task Deauthorize()
        {
            // Returns the client task without awaiting it. The cached info stays as it was after
            // deauthorizing.
            return ViewModel.MainViewModel.Instance.ToClientStreamDeauthorize(StreamingPlatform.Twitch);
        }

        public override StreamingPlatform GetPlatform()
        {
            return StreamingPlatform.Twitch;
        }

        public override async Task<bool> IsValid(object info)
        {
            // The caller's object is converted before sending. Below, the reply is converted
            // again, so the cache holds what the client returned rather than the caller's input.
            TwitchAuthorizationInfo twitchInfo = StreamAuthorizationInfo.InputData<TwitchAuthorizationInfo>(info);
            object temp = await ViewModel.MainViewModel.Instance.ToClientStreamAccountValid(twitchInfo, StreamingPlatform.Twitch);
            // A null reply means the account is not valid, and the cache is not touched.
            if (temp != null)
            {
                twitchInfo = StreamAuthorizationInfo.InputData<TwitchAuthorizationInfo>(temp);
                CacheInfo = twitchInfo;
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Follows the Twitch flow, using YoutubeAuthorizationInfo and StreamingPlatform.Youtube.
    /// </summary>
    internal class YoutubeAuthorization : StreamAuthorization
    {
        public override StreamAuthorizationInfo CacheInfo { get; set; } = null;

        public override async Task<bool> Authorize(bool isInGame)
        {
            var data = await ViewModel.MainViewModel.Instance.ToClientStreamAuthorize(isInGame, StreamingPlatform.Youtube);
            YoutubeAuthorizationInfo info = new YoutubeAuthorizationInfo();
            info.ImportData(data);
            if (data != null)
            {
                CacheInfo = info;
                return true;
            }
            return false;
        }

        public override Task Deauthorize()
        {
            return ViewModel.MainViewModel.Instance.ToClientStreamDeauthorize(StreamingPlatform.Youtube);
        }

        public override StreamingPlatform GetPlatform()
        {
            return StreamingPlatform.Youtube;
        }

        public override async Task<bool> IsValid(object para)
        {
            YoutubeAuthorizationInfo info = StreamAuthorizationInfo.InputData<YoutubeAuthorizationInfo>(para);
            // Sends the converted info and caches the converted reply only when it is non-null.
            object temp = await ViewModel.MainViewModel.Instance.ToClientStreamAccountValid(info, StreamingPlatform.Youtube);
            if (temp != null)
            {
                info = StreamAuthorizationInfo.InputData<YoutubeAuthorizationInfo>(temp);
                CacheInfo = info;
                return true;
            }
            else
                return false;            
        }
    }

    /// <summary>
    /// Same flow as the classes above, using AzubuAuthorizationInfo.
    /// </summary>
    internal class AzubuAuthorization : StreamAuthorization
    {
        public override StreamAuthorizationInfo CacheInfo { get; set; } = null;
        /// <summary>
        /// The one source of the platform value for every client call and for GetPlatform.
        /// </summary>
        StreamingPlatform platform = StreamingPlatform.Azubu;


        public override async Task<bool> Authorize(bool isInGame)
        {
            var data = await ViewModel.MainViewModel.Instance.ToClientStreamAuthorize(isInGame, platform);
            AzubuAuthorizationInfo info = new AzubuAuthorizationInfo();
            info.ImportData(data);
            if (data != null)
            {
                CacheInfo = info;
                return true;
            }
            return false;
        }

        public override Task Deauthorize()
        {
            return ViewModel.MainViewModel.Instance.ToClientStreamDeauthorize(platform);
        }

        public override StreamingPlatform GetPlatform()
        {
            return platform;
        }

        public override async Task<bool> IsValid(object info)
        {
            AzubuAuthorizationInfo platformInfo = StreamAuthorizationInfo.InputData<AzubuAuthorizationInfo>(info);
            object temp = await ViewModel.MainViewModel.Instance.ToClientStreamAccountValid(platformInfo, platform);
            if (temp != null)
            {
                platformInfo = StreamAuthorizationInfo.InputData<AzubuAuthorizationInfo>(temp);
                CacheInfo = platformInfo;
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Uses the generic CustomAuthorizationInfo, shared with PandaAuthorization. Only the platform
    /// value separates the two.
    /// </summary>
    internal class DouyuAuthorization : StreamAuthorization
    {
        public override StreamAuthorizationInfo CacheInfo { get; set; } = null;
        StreamingPlatform platform = StreamingPlatform.Douyu;
        public override async Task<bool> Authorize(bool isInGame)
        {
            var data = await ViewModel.MainViewModel.Instance.ToClientStreamAuthorize(isInGame, platform);
            CustomAuthorizationInfo info = new CustomAuthorizationInfo();
            info.ImportData(data);
            if (data != null)
            {
                CacheInfo = info;
                return true;
            }
            return false;
        }

        public override Task Deauthorize()
        {
            return ViewModel.MainViewModel.Instance.ToClientStreamDeauthorize(platform);
        }

        public override StreamingPlatform GetPlatform()
        {
            return platform;
        }

        public override async Task<bool> IsValid(object info)
        {
            // Converts to CustomAuthorizationInfo both before sending and after a non-null reply.
            CustomAuthorizationInfo platformInfo = StreamAuthorizationInfo.InputData<CustomAuthorizationInfo>(info);
            object temp = await ViewModel.MainViewModel.Instance.ToClientStreamAccountValid(platformInfo, platform);
            if (temp != null)
            {
                platformInfo = StreamAuthorizationInfo.InputData<CustomAuthorizationInfo>(temp);
                CacheInfo = platformInfo;
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Same flow, using HitboxAuthorizationInfo and StreamingPlatform.Hitbox.
    /// </summary>
    internal class HitboxAuthorization : StreamAuthorization
    {
        public override StreamAuthorizationInfo CacheInfo { get; set; } = null;
        StreamingPlatform platform = StreamingPlatform.Hitbox;

        public override async Task<bool> Authorize(bool isInGame)
        {
            var data = await ViewModel.MainViewModel.Instance.ToClientStreamAuthorize(isInGame, platform);
            HitboxAuthorizationInfo info = new HitboxAuthorizationInfo();
            info.ImportData(data);
            if (data != null)
            {
                CacheInfo = info;
                return true;
            }
            return false;
        }

        public override Task Deauthorize()
        {
            return ViewModel.MainViewModel.Instance.ToClientStreamDeauthorize(platform);
        }

        public override StreamingPlatform GetPlatform()
        {
            return platform;
        }

        public override async Task<bool> IsValid(object info)
        {

            HitboxAuthorizationInfo platformInfo = StreamAuthorizationInfo.InputData<HitboxAuthorizationInfo>(info);
            // A non-null reply replaces CacheInfo with its converted form; null returns false.
            var temp = await ViewModel.MainViewModel.Instance.ToClientStreamAccountValid(platformInfo, platform);
            if (temp != null)
            {
                platformInfo = StreamAuthorizationInfo.InputData<HitboxAuthorizationInfo>(temp);
                CacheInfo = platformInfo;
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Mirrors DouyuAuthorization, differing only in its PandaTV platform value.
    /// </summary>
    internal class PandaAuthorization : StreamAuthorization
    {
        public override StreamAuthorizationInfo CacheInfo { get; set; } = null;
        StreamingPlatform platform = StreamingPlatform.PandaTV;

        public override async Task<bool> Authorize(bool isInGame)
        {
            var data = await ViewModel.MainViewModel.Instance.ToClientStreamAuthorize(isInGame, platform);
            CustomAuthorizationInfo info = new CustomAuthorizationInfo();
            info.ImportData(data);
            if (data != null)
            {
                CacheInfo = info;
                return true;
            }
            return false;
        }

        public override Task Deauthorize()
        {
            return ViewModel.MainViewModel.Instance.ToClientStreamDeauthorize(platform);
        }

        public override StreamingPlatform GetPlatform()
        {
            return platform;
        }

        public override async Task<bool> IsValid(object info)
        {
            CustomAuthorizationInfo platformInfo = StreamAuthorizationInfo.InputData<CustomAuthorizationInfo>(info);
            // Validation goes through the client. The converted reply becomes the new cache entry
            // only when it is non-null.
            var temp = await ViewModel.MainViewModel.Instance.ToClientStreamAccountValid(platformInfo, platform);
            if (temp != null)
            {
                platformInfo = StreamAuthorizationInfo.InputData<CustomAuthorizationInfo>(temp);
                CacheInfo = platformInfo;
                return true;
            }
            else
                return false;
        }
    }
}
