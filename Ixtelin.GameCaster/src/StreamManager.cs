/*
 * Singleton that keeps the streaming-platform authorization wrappers handed to Initlize and a
 * per-platform cache of their authorization info. Authorize and IsAccountValid look up the wrapper
 * for a platform, call it, and copy its CacheInfo into the cache only on success. Both return
 * results wrapped in NetworkResult that mark network failures separately. Deauthorize and
 * GetSelectedAccountCacheInfo take the platform from FPSConfigManager's selected streaming account
 * instead of a parameter. Until Initlize runs, every wrapper lookup yields null.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster
{
    internal class StreamManager : SingletonBase<StreamManager>
    {
        /// <summary>
        /// Stays null until Initlize; GetStreamingWrapper checks for that and returns null.
        /// </summary>
        private StreamAuthorization[] _streamAuthorizations;

        /// <summary>
        /// Written only after a successful Authorize or IsAccountValid, so a later success for the
        /// same platform overwrites the earlier entry.
        /// </summary>
        Dictionary<StreamingPlatform, StreamAuthorizationInfo> cacheInfo = 
            new Dictionary<StreamingPlatform, StreamAuthorizationInfo>();       //平台授权缓存

        #region Public Methods

        internal void Initlize(StreamAuthorization[] streamAuthorizations)
        {
            _streamAuthorizations = streamAuthorizations;
        }

        internal StreamAuthorizationInfo GetCacheInfo(StreamingPlatform plaform)
        {
            // A platform that has never been cached gives null.
            if (cacheInfo.ContainsKey(plaform))
            {
                return cacheInfo[plaform];
            }
            return null;
        }

        internal async Task<NetworkResult<StreamAuthorizationInfo>> Authorize(StreamingPlatform platform, bool isInGame)
        {
            try
            {
                var authorzation = GetStreamingWrapper(platform);
                if (authorzation == null)
                {
                    // No wrapper for the platform gives the type's default value, not the
                    // network-error result built in the catch.
                    return default(NetworkResult<StreamAuthorizationInfo>);
                }
                if (await authorzation.Authorize(isInGame) == false) return default(NetworkResult<StreamAuthorizationInfo>);
                // The cache is updated only after the wrapper's Authorize reports true.
                cacheInfo[platform] = authorzation.CacheInfo;
                return new NetworkResult<StreamAuthorizationInfo>(authorzation.CacheInfo,false);
            }
            catch (Exception e)
            {
                // Network failures set IsNetworkErr; any other exception gives the default value,
                // as a failed authorization does.
                if (e.IsNetWorkError())
                {
                    return new NetworkResult<StreamAuthorizationInfo>{IsNetworkErr = true};
                }
                return default(NetworkResult<StreamAuthorizationInfo>);
            }            
        }


        internal async Task<NetworkResult<bool>> IsAccountValid(StreamingPlatform platform, object info)
        {
            try
            {
                var authorzation = GetStreamingWrapper(platform);
                var result = await authorzation.IsValid(info);
                if (result)
                {
                    cacheInfo[platform] = authorzation.CacheInfo;
                }
                return new NetworkResult<bool>(result, false);
            }
            catch (Exception e)
            {
                // Any exception gives false, with IsNetworkErr telling callers whether a retry on
                // connectivity makes sense.
                NetworkResult<bool> result = new NetworkResult<bool>(false, false);
                if (e.IsNetWorkError())
                {
                    result.IsNetworkErr = true;
                }
                return result;
            }
        }
        
        internal void Deauthorize()
        {
            // Does nothing when no account is selected or no wrapper matches; cacheInfo is left as
            // it is here.
            var authorization = GetSelectedAccountStreamingWrapper();
            if (authorization == null)
            {
                return;
            }
            authorization.Deauthorize();
        }

        internal StreamAuthorizationInfo GetSelectedAccountCacheInfo()
        {
            var account = FPSConfigManager.GetSelectedStreamingAccount();
            if (account == null)
            {
                return null;
            }
            // Null when no account is selected or its platform has not been cached.
            return GetCacheInfo(account.Platform);
        }

        #endregion

        #region Private Methods

        private StreamAuthorization GetSelectedAccountStreamingWrapper()
        {
            var account = FPSConfigManager.GetSelectedStreamingAccount();
            if (account == null)
            {
                return null;
            }
            return GetStreamingWrapper(account.Platform);
        }

        private StreamAuthorization GetStreamingWrapper(StreamingPlatform platform)
        {
            if (_streamAuthorizations == null)
            {
                return null;
            }
            // If several wrappers report the same platform, the first in array order wins; no
            // match gives null.
            return _streamAuthorizations.FirstOrDefault(m => m.GetPlatform() == platform);
        }

        #endregion
    }
}
