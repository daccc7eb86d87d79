/*
 * Holds only a PlatformSyncStatuses value, which is the type's default until set.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
    public class PlatformSyncProgress
    {
        private PlatformSyncStatuses _status;
        public PlatformSyncStatuses Status
        {
            get { return _status; }
            set { _status = value; }
        }
    }
}
