/*
 * One offer for a game: platform, prices, discount, a source URL, release and availability flags,
 * a promotion type with two optional promotion records, and an optional DorneRaExtension. Every
 * field is a plain settable value, with no validation and no derivation between fields.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
    public class GameDeal
    {
        private long _id;
        public long ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private GamePlatforms _platform;
        public GamePlatforms Platform
        {
            get { return _platform; }
            set { _platform = value; }
        }

        /// <summary>
        /// CurrentPrice, OriginalPrice, DiscountPrice and Discount are stored separately as
        /// doubles. Nothing here computes one from another, so a caller that changes one has to set
        /// the others to match.
        /// </summary>
        private double _currentPrice;
        public double CurrentPrice
        {
            get { return _currentPrice; }
            set { _currentPrice = value; }
        }

        private double _originalPrice;
        public double OriginalPrice
        {
            get { return _originalPrice; }
            set { _originalPrice = value; }
        }

        private double _discountPrice;
        public double DiscountPrice
        {
            get { return _discountPrice; }
            set { _discountPrice = value; }
        }

        private double _discount;
        public double Discount
        {
            get { return _discount; }
            set { _discount = value; }
        }

        private string _sourceUrl;
        public string SourceUrl
        {
            get { return _sourceUrl; }
            set { _sourceUrl = value; }
        }

        private bool _isReleased;
        public bool IsReleased
        {
            get { return _isReleased; }
            set { _isReleased = value; }
        }

        private bool _isAvailable;
        public bool IsAvailable
        {
            get { return _isAvailable; }
            set { _isAvailable = value; }
        }

        /// <summary>
        /// Nothing ties PromotionType to Promotion1 or Promotion2; either record can be null
        /// whatever the type says.
        /// </summary>
        private GamePromotionTypes _promotionType;
        public GamePromotionTypes PromotionType
        {
            get { return _promotionType; }
            set { _promotionType = value; }
        }

        private GamePromotion1 _promotion1;
        public GamePromotion1 Promotion1
        {
            get { return _promotion1; }
            set { _promotion1 = value; }
        }

        private GamePromotion2 _promotion2;
        public GamePromotion2 Promotion2
        {
            get { return _promotion2; }
            set { _promotion2 = value; }
        }

        /// <summary>
        /// Stays null unless a caller sets it; the extension carries only a remaining unit count.
        /// </summary>
        private GameDealDorneRaExtension _dorneraExtension;
        public GameDealDorneRaExtension DorneRaExtension
        {
            get { return _dorneraExtension; }
            set { _dorneraExtension = value; }
        }
    }
}
