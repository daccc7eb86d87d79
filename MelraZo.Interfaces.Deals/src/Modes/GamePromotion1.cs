/*
 * Promotion record with an ID and title, a giveaway flag, total and remaining coupon counts, an
 * expiration time and a closed time, a flag for showing the coupon count, and coupon instruction
 * text.
 */
using System;

namespace MelraZo.Interfaces.Deals.Modes
{
    public class GamePromotion1
    {
        private long _id;
        public long ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private bool _isGiveaway;
        public bool IsGiveaway
        {
            get { return _isGiveaway; }
            set { _isGiveaway = value; }
        }

        /// <summary>
        /// Total and remaining coupon counts are independent longs. Nothing keeps
        /// RemainingCouponCount at or below TotalCouponCount, or at zero or above.
        /// </summary>
        private long _totalCouponCount;
        public long TotalCouponCount
        {
            get { return _totalCouponCount; }
            set { _totalCouponCount = value; }
        }

        private long _remainingCouponCount;
        public long RemainingCouponCount
        {
            get { return _remainingCouponCount; }
            set { _remainingCouponCount = value; }
        }

        /// <summary>
        /// An unset DateTime stays DateTime.MinValue, and its Kind is whatever the setter passed
        /// in. Comparing it with local or UTC time therefore depends on the caller.
        /// </summary>
        private DateTime _expirationTime;
        public DateTime ExpirationTime
        {
            get { return _expirationTime; }
            set { _expirationTime = value; }
        }

        private DateTime _closedTime;
        public DateTime ClosedTime
        {
            get { return _closedTime; }
            set { _closedTime = value; }
        }
        
        private bool _isShowCouponCount;
        public bool IsShowCouponCount
        {
            get { return _isShowCouponCount; }
            set { _isShowCouponCount = value; }
        }

        private string _couponInstruction;
        public string CouponInstruction
        {
            get { return _couponInstruction; }
            set { _couponInstruction = value; }
        }
    }
}
