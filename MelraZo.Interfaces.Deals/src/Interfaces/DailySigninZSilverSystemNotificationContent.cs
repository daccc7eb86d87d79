/*
 * Holds one ZSilver count given at construction that can still be changed afterwards. There is no
 * range check, so zero or negative counts are kept as given.
 */
namespace MelraZo.Interfaces.Deals.Interfaces
{
    public class DailySigninZSilverSystemNotificationContent
    {
        private int _zSilverCount;
        public DailySigninZSilverSystemNotificationContent(int zSilverCount)
        {
            _zSilverCount = zSilverCount;
        }

        public int ZSilverCount
        {
            get { return _zSilverCount; }
            set { _zSilverCount = value; }
        }
    }
}
