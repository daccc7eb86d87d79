/*
 * Wraps the account service's third-party sign-in so the capture engine can sign in to a streaming
 * platform, check the account and sign out. Authorize and IsValid both fetch an account, turn it
 * into the platform's info type through ToInfo and store it in CacheInfo. A null account or any
 * exception yields false and leaves CacheInfo as it was. Deauthorize clears CacheInfo and signs
 * the third-party account out. Each instance serves one platform, fixed at construction.
 */
using Ixtelin.GameCaster.Common.Stream;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using System;
using System.Threading.Tasks;

namespace MelraZo.Services.Gamecaster
{
    /// <summary>
    /// Streaming-platform sign-in for the capture engine over the account service's third-party
    /// accounts: the engine's platform is signed in as the matching third-party platform, and the
    /// account becomes the platform's authorization info (CacheInfo).
    /// </summary>
    class StreamAuthorizationForSDK : StreamAuthorization
    {
        /// <summary>
        /// Fixed per instance, this decides both the third-party platform and the info type that
        /// ToInfo builds.
        /// </summary>
        private StreamingPlatform _platform;
        private IThirdpartAccountService _accountService;

        public StreamAuthorizationForSDK(StreamingPlatform platform, IThirdpartAccountService accountService)
        {
            _platform = platform;
            _accountService = accountService;
        }

        /// <summary>
        /// The platforms the engine signs in to.
        /// </summary>
        public static StreamAuthorization[] CreateAll(IThirdpartAccountService accountService)
        {
            // These six instances share one account service. Douyu and PandaTV have no case of
            // their own in ToInfo, so they get CustomAuthorizationInfo.
            return new StreamAuthorization[]
            {
                new StreamAuthorizationForSDK(StreamingPlatform.Twitch, accountService),
                new StreamAuthorizationForSDK(StreamingPlatform.Youtube, accountService),
                new StreamAuthorizationForSDK(StreamingPlatform.Azubu, accountService),
                new StreamAuthorizationForSDK(StreamingPlatform.Hitbox, accountService),
                new StreamAuthorizationForSDK(StreamingPlatform.Douyu, accountService),
                new StreamAuthorizationForSDK(StreamingPlatform.PandaTV, accountService),
            };
        }

        /// <summary>
        /// Set by Authorize and IsValid on success and cleared by Deauthorize. It holds one of the
        /// info subtypes that ToInfo builds.
        /// </summary>
        public override StreamAuthorizationInfo CacheInfo { get; set; }

        public override StreamingPlatform GetPlatform()
        {
            return _platform;
        }

        public override async Task<bool> Authorize(bool isInGame)
        {
            try
            {
                // LoginAsync is awaited first. A null account means the sign-in returned nothing,
                // so false is returned without touching CacheInfo.
                var info = ToInfo(await _accountService.LoginAsync(ConvertPlatform(_platform)));
                if (info == null)
                {
                    return false;
                }
                CacheInfo = info;
                return true;
            }
            catch (Exception ex)
            {
                LogService.Warn($"Stream authorize {_platform} ex:{ex}");
                return false;
            }
        }

        /// <summary>
        /// An account is valid while the third-party account is still signed in.
        /// </summary>
        public override async Task<bool> IsValid(object info)
        {
            try
            {
                // Asks the account service for the current account without signing in. A
                // successful check also refreshes CacheInfo with that account.
                var current = ToInfo(await _accountService.GetAccountAsync(ConvertPlatform(_platform)));
                if (current == null)
                {
                    return false;
                }
                CacheInfo = current;
                return true;
            }
            catch (Exception ex)
            {
                LogService.Warn($"Stream account valid {_platform} ex:{ex}");
                return false;
            }
        }

        public override Task Deauthorize()
        {
            // The cache is cleared before the logout starts, so it is null even if LogoutAsync
            // fails. That failure is not caught here and goes to the caller.
            CacheInfo = null;
            return _accountService.LogoutAsync(ConvertPlatform(_platform));
        }

        private static ThirdpartPlatforms ConvertPlatform(StreamingPlatform platform)
        {
            switch (platform)
            {
                case StreamingPlatform.Twitch:
                    return ThirdpartPlatforms.Twitch;
                case StreamingPlatform.Youtube:
                    return ThirdpartPlatforms.YouTube;
                case StreamingPlatform.Azubu:
                    return ThirdpartPlatforms.Azubu;
                case StreamingPlatform.Hitbox:
                    return ThirdpartPlatforms.Hitbox;
                case StreamingPlatform.Douyu:
                    return ThirdpartPlatforms.Douyu;
                case StreamingPlatform.PandaTV:
                    return ThirdpartPlatforms.Panda;
                // Unmapped values go to the account service as Unknown.
                default:
                    return ThirdpartPlatforms.Unknown;
            }
        }

        /// <summary>
        /// Null when there is no signed-in account.
        /// </summary>
        private StreamAuthorizationInfo ToInfo(ThirdpartAccount account)
        {
            if (account == null)
            {
                return null;
            }
            // The branch follows _platform, not the account. Twitch carries the client key, secret
            // and token, while Youtube and Hitbox carry a token. Azubu carries a stream key and
            // RTMP address, with the user name also used as the stream name. Every other platform
            // gets a custom RTMP address and stream key.
            switch (_platform)
            {
                case StreamingPlatform.Twitch:
                    return new TwitchAuthorizationInfo() { ClientId = account.ClientKey, Sercet = account.ClientSecret, OauthToken = account.AccessToken, AccoutName = account.UserName };
                case StreamingPlatform.Youtube:
                    return new YoutubeAuthorizationInfo() { AccessToken = account.AccessToken, AccoutName = account.UserName };
                case StreamingPlatform.Azubu:
                    return new AzubuAuthorizationInfo() { Key = account.StreamKey, RtmpUrl = account.Rtmp, StreamName = account.UserName, AccoutName = account.UserName };
                case StreamingPlatform.Hitbox:
                    return new HitboxAuthorizationInfo() { Token = account.AccessToken, AccoutName = account.UserName };
                default:
                    return new CustomAuthorizationInfo() { RtmpURL = account.Rtmp, StreamKey = account.StreamKey, AccoutName = account.UserName };
            }
        }
    }
}
