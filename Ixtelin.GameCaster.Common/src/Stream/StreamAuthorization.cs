/*
 * Contract for one streaming platform's login: it reports its platform, authorizes with an in-game
 * flag, validates supplied info, deauthorizes and keeps cached credentials.
 */
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Common.Stream
{
    public abstract class StreamAuthorization
    {
        public abstract StreamAuthorizationInfo CacheInfo { get; set; }
        public abstract StreamingPlatform GetPlatform();
        public abstract Task<bool> Authorize(bool isInGame);
        public abstract Task<bool> IsValid(object info);
        public abstract Task Deauthorize();
    }
}
