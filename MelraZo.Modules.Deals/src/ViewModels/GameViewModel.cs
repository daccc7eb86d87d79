/*
 * Wraps one Game for binding and derives display values from its BestDeal: discount, prices
 * converted to the user's currency, visibility flags for prices, pre-order and unavailable hints,
 * and availability and time left for promotion 1. Each getter returns a neutral value (0, false or
 * TimeSpan.Zero) when the game or its best deal is null. The deals service is resolved from the
 * IoC container on first use and held in a static field, and it supplies server time and currency
 * conversion.
 */
namespace MelraZo.Modules.Deals.ViewModels
{
    using System;
    using MelraZo.Interfaces.Deals.Interfaces;
    using Microsoft.Practices.Prism.Mvvm;
    using MelraZo.Common.Common;
    using MelraZo.Interfaces.Deals.Modes;
    using MelraZo.Interfaces.Deals;

    /// <summary>
    /// The view model for a game deal
    /// </summary>
    public class GameViewModel : BindableBase
    {
        /// <summary>
        /// Static, so one resolved service is shared by every GameViewModel once any instance has
        /// called GetDealsService.
        /// </summary>
        private static IDealsService _dealsService;

        private Game _game;

        /// <summary>
        /// Property name passed to OnPropertyChanged when Game changes.
        /// </summary>
        public const string GamePropertyName = "Game";

        /// <summary>
        /// Creates an instance of the ViewModel.
        /// </summary>
        public GameViewModel(Game game)
        {
            // The constructor rejects null, but the setter accepts it, which is why every getter
            // checks _game.
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }

            _game = game;
        }

        public Game Game
        {
            get
            {
                return _game;
            }

            set
            {
                // Reference comparison: assigning the same instance raises no notification.
                if (_game == value)
                {
                    return;
                }

                _game = value;
                OnPropertyChanged(GamePropertyName);
            }
        }

        public double DiscountPercentage
        {
            get
            {
                if (_game == null)
                {
                    return 0d;
                }

                GameDeal deal = _game.BestDeal;
                if (deal == null)
                {
                    return 0d;
                }

                // A negative discount is reported as 0.
                return Math.Max(0d, deal.Discount);
            }
        }

        /// <summary>
        /// The current price of the game in the user's currency, optimal deal - or 0 if not available.
        /// </summary>
        public double CurrentPrice
        {
            get
            {
                if (_game == null)
                {
                    return 0d;
                }

                GameDeal deal = _game.BestDeal;
                if (deal == null)
                {
                    return 0d;
                }

                // Non-positive prices return 0 without any currency conversion.
                if (deal.CurrentPrice <= 0d)
                {
                    return 0d;
                }

                return ConvertPriceToCurrentCurrency(deal.CurrentPrice);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the "CurrentPrice" is visible or not.
        /// </summary>
        public bool IsCurrentPriceVisible
        {
            get
            {
                if (_game == null)
                {
                    return false;
                }

                GameDeal deal = _game.BestDeal;
                if (deal == null)
                {
                    return false;
                }

                // The current price is shown only for deals that are both released and available.
                return deal.IsReleased && deal.IsAvailable;
            }
        }

        /// <summary>
        /// The original or before discount price of the game in the user's currency, optimal deal - or 0 if not available.
        /// </summary>
        public double OriginalPrice
        {
            get
            {
                if (_game == null)
                {
                    return 0d;
                }

                GameDeal deal = _game.BestDeal;
                if (deal == null)
                {
                    return 0d;
                }

                if (deal.OriginalPrice <= 0d)
                {
                    return 0d;
                }

                return ConvertPriceToCurrentCurrency(deal.OriginalPrice);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the "OriginalPrice" is visible or not.
        /// </summary>
        public bool IsOriginalPriceVisible
        {
            get
            {
                if (_game == null)
                {
                    return false;
                }

                GameDeal deal = _game.BestDeal;
                if (deal == null)
                {
                    return false;
                }

                // The original price also needs a positive discount, so it appears only next to a
                // reduced current price.
                return deal.IsReleased && deal.IsAvailable && (deal.Discount > 0d);
            }
        }

        /// <summary>
        /// Gets a value indicating whether redeem code(promotion 1) is available or not.
        /// Not available means game code is sold out, or expired.
        /// </summary>
        public bool Promotion1IsAvailable
        {
            get
            {
                if (_game == null)
                {
                    return false;
                }

                GameDeal deal = _game.BestDeal;
                if (deal == null)
                {
                    return false;
                }

                IDealsService dealsService = GetDealsService();
                GamePromotion1 promotion = deal.Promotion1;
                DateTime now = dealsService.GetServerTime();
                // Not available when there is no promotion, no coupons remain, or it has expired
                // by server time rather than the local clock; a promotion that expires exactly now
                // still counts because the comparison is strict.
                if ((promotion == null) || (promotion.RemainingCouponCount <= 0L) || promotion.ExpirationTime < now)
                {
                    return false;
                }

                return true;
            }
        }

        public TimeSpan Promotion1RemainingTime
        {
            get
            {
                if (_game == null)
                {
                    return TimeSpan.Zero;
                }

                GameDeal deal = _game.BestDeal;
                if (deal == null)
                {
                    return TimeSpan.Zero;
                }

                IDealsService dealsService = GetDealsService();
                GamePromotion1 promotion = deal.Promotion1;
                // Same test as Promotion1IsAvailable, with the server time read once so the test
                // and the subtraction agree; expiry at 10:30 and server time 10:00 give 30
                // minutes.
                DateTime now = dealsService.GetServerTime();
                if ((promotion == null) || (promotion.RemainingCouponCount <= 0L) || promotion.ExpirationTime < now)
                {
                    return TimeSpan.Zero;
                }

                return promotion.ExpirationTime - now;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the "Pre Order Now" button is visible or not.
        /// </summary>
        public bool IsPreOrderVisible
        {
            get
            {
                if (_game == null)
                {
                    return false;
                }

                GameDeal deal = _game.BestDeal;
                if (deal == null)
                {
                    return false;
                }

                // An available but unreleased deal shows pre-order; an available released deal
                // shows its price instead.
                return deal.IsAvailable && (!deal.IsReleased);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the "Unavailable" hint is visible or not.
        /// </summary>
        public bool IsUnavailableVisible
        {
            get
            {
                if (_game == null)
                {
                    return false;
                }

                GameDeal deal = _game.BestDeal;
                if (deal == null)
                {
                    return false;
                }

                // Depends only on availability, so an unreleased unavailable deal also shows the
                // hint.
                return !deal.IsAvailable;
            }
        }

        private double ConvertPriceToCurrentCurrency(double price)
        {
            IDealsService service = GetDealsService();
            // Prices pass through unchanged until the service reports Initialized and has user
            // settings.
            if (service.Status != DealsServiceStatuses.Initialized || service.CurrentUserSettings == null)
            {
                return price;
            }

            UserSettings currentSettings = service.CurrentUserSettings;
            string realtimeISOCurrencySymbol = service.GetISOCurrencySymbolFromRegion(currentSettings.Region);
            string currentISOCurrencySymbol = currentSettings.ISOCurrencySymbol;
            // The region's currency is compared case-insensitively with the user's chosen symbol;
            // when they match or no symbol is chosen, there is nothing to convert.
            if (string.Equals(realtimeISOCurrencySymbol, currentISOCurrencySymbol, StringComparison.InvariantCultureIgnoreCase) || string.IsNullOrEmpty(currentISOCurrencySymbol))
            {
                return price;
            }

            double rate = service.GetExchangeRate(realtimeISOCurrencySymbol, currentISOCurrencySymbol);
            // Applies the rate from the region's currency to the chosen one and rounds to two
            // decimals with Math.Round's default to-even rule; 20 at rate 0.85 gives 17.
            return Math.Round(price * rate, 2);
        }

        private IDealsService GetDealsService()
        {
            // Resolved on the first call and then reused from the static field.
            if (_dealsService == null)
            {
                _dealsService = IocService.GetInstance<IDealsService>();
            }

            return _dealsService;
        }
    }
}
