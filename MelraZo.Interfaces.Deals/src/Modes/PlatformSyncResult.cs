/*
 * Pairs a platform and a sync status with a list of strings. Unlike the list properties elsewhere
 * here, this list is not created up front and has a setter, so it is null until assigned.
 */
using System.Collections.Generic;

namespace MelraZo.Interfaces.Deals.Modes
{
    public class PlatformSyncResult
    {
        private GamePlatforms _platform;
        public GamePlatforms Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        private List<string> _gamesNotAvailableOnDeals;
        public List<string> GamesNotAvailableOnDeals
        {
            get { return _gamesNotAvailableOnDeals; }
            set { _gamesNotAvailableOnDeals = value; }
        }

        private PlatformSyncStatuses _status;
        public PlatformSyncStatuses Status
        {
            get { return _status; }
            set { _status = value; }
        }
    }
}
