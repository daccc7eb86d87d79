/*
 * One reward entry: a long ID, a ZSilver count and a claim URL. All are plain settable values with
 * no checks, so a zero count or a null URL is kept as given.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
    public class ZSilverReward
    {
        private long _id;
        public long ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private int _zSilverCount;
        public int ZSilverCount
        {
            get { return _zSilverCount; }
            set { _zSilverCount = value; }
        }

        private string _claimUrl;
        public string ClaimUrl
        {
            get { return _claimUrl; }
            set { _claimUrl = value; }
        }
    }
}
