/*
 * User preference record: newsletter and wishlist notification subscriptions, an instant-send
 * flag, local game sync, wishlist privacy, region, language and currency symbol. Clone returns a
 * new instance with every property copied, so a copy can be edited and then compared or discarded
 * without touching the original.
 */
namespace MelraZo.Interfaces.Deals.Modes
{
    public class UserSettings
    {
        private bool _isSubscribeNewsletter;
        public bool IsSubscribeNewsletter
        {
            get { return _isSubscribeNewsletter; }
            set { _isSubscribeNewsletter = value; }
        }

        /// <summary>
        /// The general wishlist flag and its Discount, Promotion and GameReleased sub-flags are
        /// stored separately. Nothing here clears the sub-flags when the general flag is false.
        /// </summary>
        private bool _isSubscribeWishlistNotification;
        public bool IsSubscribeWishlistNotification
        {
            get { return _isSubscribeWishlistNotification; }
            set { _isSubscribeWishlistNotification = value; }
        }

        private bool _isSubscribeWishlistNotificationDiscount;
        public bool IsSubscribeWishlistNotificationDiscount
        {
            get { return _isSubscribeWishlistNotificationDiscount; }
            set { _isSubscribeWishlistNotificationDiscount = value; }
        }

        private bool _isSubscribeWishlistNotificationPromotion;
        public bool IsSubscribeWishlistNotificationPromotion
        {
            get { return _isSubscribeWishlistNotificationPromotion; }
            set { _isSubscribeWishlistNotificationPromotion = value; }
        }

        private bool _isSubscribeWishlistNotificationGameReleased;
        public bool IsSubscribeWishlistNotificationGameReleased
        {
            get { return _isSubscribeWishlistNotificationGameReleased; }
            set { _isSubscribeWishlistNotificationGameReleased = value; }
        }

        /// <summary>
        /// This is the only field that starts as true. A new UserSettings sends wishlist
        /// notifications instantly unless this is set to false.
        /// </summary>
        private bool _isWishlistNotificationSendInstantly = true;
        public bool IsWishlistNotificationSendInstantly
        {
            get { return _isWishlistNotificationSendInstantly; }
            set { _isWishlistNotificationSendInstantly = value; }
        }

        private bool _isSyncLocalGames;
        public bool IsSyncLocalGames
        {
            get { return _isSyncLocalGames; }
            set { _isSyncLocalGames = value; }
        }

        private WishlistPrivacies _wishlistPrivacy;
        public WishlistPrivacies WishlistPrivacy
        {
            get { return _wishlistPrivacy; }
            set { _wishlistPrivacy = value; }
        }

        /// <summary>
        /// A plain string kept apart from DealsConfig.Region; nothing here keeps the two in step.
        /// </summary>
        private string _region;
        public string Region
        {
            get { return _region; }
            set { _region = value; }
        }

        private string _language;
        public string Language
        {
            get { return _language; }
            set { _language = value; }
        }

        private string _isoCurrencySymbol;
        public string ISOCurrencySymbol
        {
            get { return _isoCurrencySymbol; }
            set { _isoCurrencySymbol = value; }
        }

        /// <summary>
        /// Copies all eleven properties one by one, so a property added to the class must also be
        /// added here or Clone drops it. The bools and strings share no mutable state with the
        /// original; WishlistPrivacy is copied by plain assignment.
        /// </summary>
        public UserSettings Clone()
        {
            return new UserSettings 
            { 
                IsSubscribeNewsletter = this.IsSubscribeNewsletter, 
                IsSubscribeWishlistNotification = this.IsSubscribeWishlistNotification,
                IsSubscribeWishlistNotificationDiscount = this.IsSubscribeWishlistNotificationDiscount,
                IsSubscribeWishlistNotificationPromotion = this.IsSubscribeWishlistNotificationPromotion,
                IsSubscribeWishlistNotificationGameReleased = this.IsSubscribeWishlistNotificationGameReleased,
                IsWishlistNotificationSendInstantly = this.IsWishlistNotificationSendInstantly,
                IsSyncLocalGames = this.IsSyncLocalGames,
                WishlistPrivacy = this.WishlistPrivacy,
                Region = this.Region,
                Language = this.Language,
                ISOCurrencySymbol=this.ISOCurrencySymbol,
            };
        }
    }
}
