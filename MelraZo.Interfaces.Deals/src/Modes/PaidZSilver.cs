/*
 * ZSilver amount record with Total, Double and Normal counts plus HasTrimIdle, network error and
 * daily depletion flags, all settable.
 */
using System;

namespace MelraZo.Interfaces.Deals.Modes
{
    public class PaidZSilver
    {
        /// <summary>
        /// Total is stored, not computed. Nothing keeps it equal to Normal plus Double, so Normal
        /// 10 and Double 5 leave Total at whatever was set.
        /// </summary>
        private int _total;
        public int Total
        {
            get { return _total; }
            set { _total = value; }
        }

        private int _double;
        public int Double
        {
            get { return _double; }
            set { _double = value; }
        }

        private int _normal;
        public int Normal
        {
            get { return _normal; }
            set { _normal = value; }
        }

        private bool _hasTrimIdle;
        public bool HasTrimIdle
        {
            get { return _hasTrimIdle; }
            set { _hasTrimIdle = value; }
        }

        private bool _isNetworkError;
        public bool IsNetworkError
        {
            get { return _isNetworkError; }
            set { _isNetworkError = value; }
        }

        private bool _todayZSilverDepleted;
        public bool TodayZSilverDepleted
        {
            get { return _todayZSilverDepleted; }
            set { _todayZSilverDepleted = value; }
        }

        public override string ToString()
        {
            // Prints in the order Total, Normal, Double, which differs from declaration order,
            // e.g. {Total:15, Normal:10, Double:5, HasTrimIdle:False, …}.
            return string.Format("{{Total:{0}, Normal:{1}, Double:{2}, HasTrimIdle:{3}, IsNetworkError:{4}, TodayZSilverDepleted:{5}}}",
                _total, _normal, _double, _hasTrimIdle, _isNetworkError, _todayZSilverDepleted);
        }
    }
}
