/*
 * Per-platform sync options: a platform and two independent flags for wishlist and games sync.
 * Both flags are false on a new instance until set.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
    public class PlatformSyncSettings
    {
        private GamePlatforms _platform;
        public GamePlatforms Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        private bool _isSyncWishlist;
        public bool IsSyncWishlist
        {
            get { return _isSyncWishlist; }
            set { _isSyncWishlist = value; }
        }

        private bool _isSyncGames;
        public bool IsSyncGames
        {
            get { return _isSyncGames; }
            set { _isSyncGames = value; }
        }
    }
}
