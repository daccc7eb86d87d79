/*
 * Turns JSON objects from the deals service into this module's model objects, one static parser
 * per model, all built on unshown extension readers such as ToInt, ToText and ToDateTime. Parsers
 * call each other: JsonToGame fills in its cover and deal list through JsonToGameCover and
 * JsonToGameDeal, and JsonToGameDeal adds promotion details from the same JSON object. Integer
 * fields stand in for booleans and enums, and several setting flags are stored inverted. UTC
 * timestamps are converted to local time, while DateTime.MinValue is passed through as "no time".
 * The two language helpers map between the service's language codes and the tags used here.
 */
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Services.Deals.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq;
using MelraZo.Common.Logging;

namespace MelraZo.Services.Deals.Models
{
	internal static class ModelConverter
	{
		#region Public Functions

		/// <summary>
		/// Builds the reward campaign and its list of supported games. A game entry whose GUID text
		/// cannot be parsed is logged with its JSON and skipped, and the remaining entries are
		/// still added.
		/// </summary>
		public static PaidToPlayInfo JsonToGameLaunchReward(Newtonsoft.Json.Linq.JObject jObj)
		{
			PaidToPlayInfo result = new PaidToPlayInfo();

			result.ID = jObj["ZsilverId"].ToInt();
			result.GameWidgetUrl = jObj["ZsilverUrl"].ToText();
			result.DashboardUrl = jObj["ZsilverDashboardUrl"].ToText();

			var startTime = jObj["StartTime"].ToDateTime();
			var endTime = jObj["EndTime"].ToDateTime();
			// DateTime.MinValue is kept as is rather than converted, so callers can still test it
			// as the "not set" value; the same pattern is used for every timestamp in this class.
			result.StartTime = (startTime != DateTime.MinValue) ? TimeZoneInfo.ConvertTimeFromUtc(startTime, TimeZoneInfo.Local) : DateTime.MinValue;
			result.EndTime = (endTime != DateTime.MinValue) ? TimeZoneInfo.ConvertTimeFromUtc(endTime, TimeZoneInfo.Local) : DateTime.MinValue;

			var gameDoubleStartTime = jObj["GameDoubleStartTime"].ToDateTime();
			var gameDoubleEndTime = jObj["GameDoubleEndTime"].ToDateTime();
			result.DoubleStartTime = (gameDoubleStartTime != DateTime.MinValue) ? TimeZoneInfo.ConvertTimeFromUtc(gameDoubleStartTime, TimeZoneInfo.Local) : DateTime.MinValue;
			result.DoubleEndTime = (gameDoubleEndTime != DateTime.MinValue) ? TimeZoneInfo.ConvertTimeFromUtc(gameDoubleEndTime, TimeZoneInfo.Local) : DateTime.MinValue;

			result.MinutelyZSilverRate = jObj["NormalZsilver"].ToDouble();
			result.FeaturedMinutelyZSilverRate = jObj["FeaturedZsilver"].ToDouble();

			// The flag is true only when ZsilverFulled equals 1; any other number leaves it false.
			result.TodayZSilverDepleted = (jObj["ZsilverFulled"].ToInt() == 1);

			Newtonsoft.Json.Linq.JArray gameListJArr = jObj["GameList"] as Newtonsoft.Json.Linq.JArray; 
			if ((gameListJArr != null) && (gameListJArr.Count > 0))
			{
				foreach (Newtonsoft.Json.Linq.JToken gameListToken in gameListJArr)
				{
					Newtonsoft.Json.Linq.JObject gameListEntryJObj = (Newtonsoft.Json.Linq.JObject)gameListToken;

					try
					{
						PaidGame entry = new PaidGame();
						{
							// The primary GUID is parsed before the extras but appended after
							// them. For ExtraGuid [A, B] with GmsGuid A the list stays [A, B];
							// with GmsGuid C it becomes [A, B, C].
							Guid guid = new Guid(gameListEntryJObj["GmsGuid"].ToText());

							Newtonsoft.Json.Linq.JArray extraGuidJArr = gameListEntryJObj["ExtraGuid"] as Newtonsoft.Json.Linq.JArray;
							if (extraGuidJArr != null)
							{
								foreach (Newtonsoft.Json.Linq.JToken extraGuidToken in extraGuidJArr)
								{
									entry.GMSIDEx.Add(new Guid(extraGuidToken.ToText()));
								}
							}

							if (!entry.GMSIDEx.Contains(guid))
							{
								entry.GMSIDEx.Add(guid);
							}
							
							entry.IsNew = (gameListEntryJObj["IsNew"].ToInt() == 1);
							entry.IsFeatured = (gameListEntryJObj["isFeature"].ToInt() == 1);
							entry.DoubleLable = gameListEntryJObj["DoubleLabel"].ToText();
							entry.DoubleValue = gameListEntryJObj["DoubleMinute"].ToDouble();
						}
						result.SupportedGameEntries.Add(entry);
					}
					catch (Exception exc)
					{
						// The warning holds both the exception and the raw entry, so a skipped
						// game can be traced back to the data that broke it.
						LogService.Warn(string.Format("{0}\r\n{1}", exc.ToString(), gameListEntryJObj.ToString()));
					}
				}
			}

			return result;
		}

		public static GameCategory JsonToGameCategory(Newtonsoft.Json.Linq.JObject jObj)
		{
			return new GameCategory
			{
				ID = jObj["CategoryId"].ToInt(),
				Name = jObj["Name"].ToText(),
				Title = jObj["Title"].ToText(),
				IsVisible = (jObj["IsShow"].ToInt() == 1)
			};
		}

		/// <summary>
		/// Maps one claimable reward; its ID is read as a long, while its count is read as an int.
		/// </summary>
		public static ZSilverReward JsonToZSilverReward(Newtonsoft.Json.Linq.JObject jObj)
		{
			return new ZSilverReward
			{
				ID = jObj["ZSilverID"].ToLong(),
				ZSilverCount = jObj["ZSilverNumber"].ToInt(),
				ClaimUrl = jObj["Url"].ToText()
			};
		}

		/// <summary>
		/// Converts the JSON to a game object.
		/// </summary>
		/// <param name="jObj">The json.</param>
		/// <returns></returns>
		public static Game JsonToGame(Newtonsoft.Json.Linq.JObject jObj)
		{
			var j = (dynamic)jObj; // This wrapper makes parsing much easier, while adding a bit of complexity to debugging.
			var game = new Game
			{
				ID = jObj["ItemId"].ToLong(),
				Name = (string)j.ItemTitle,
			};

			Newtonsoft.Json.Linq.JObject coverJObj = jObj["ItemCoverArt"] as Newtonsoft.Json.Linq.JObject;
			if (coverJObj != null)
			{
				game.Cover = JsonToGameCover(coverJObj);
			}

			// Any nonzero content type counts as DLC, not only one particular value.
			game.IsDLC = (jObj["ItemContentType"].ToInt() != 0);

			Newtonsoft.Json.Linq.JArray genresJArr = jObj["ItemGenre"] as Newtonsoft.Json.Linq.JArray;
			if (genresJArr != null)
			{
				foreach (Newtonsoft.Json.Linq.JToken genresToken in genresJArr)
				{
					game.Genres.Add((GameGenres)genresToken.ToInt());
				}
			}

			var itemType = jObj["ItemType"].ToInt();
			// ItemType 2 and 3 both mark a bundle, and only 3 also sets IsHumbleBundle, so that
			// flag implies IsBundle.
			game.IsBundle = (itemType == 2 || itemType == 3);
			game.IsHumbleBundle = itemType == 3;

			game.Developer = (string)j.Developer;
			game.Publisher = (string)j.Publisher;

			game.IsUserInterested = (jObj["Interesting"].ToInt() == 1);
			game.IsUserOwned = (jObj["AlreadyOwned"].ToInt() == 1);

			game.Url = (string)j.OriginalUrl;

			Newtonsoft.Json.Linq.JArray distributorGameList = jObj["DistributorGameList"] as Newtonsoft.Json.Linq.JArray;
			if (distributorGameList != null)
			{
				foreach (Newtonsoft.Json.Linq.JToken distributorGameListEntry in distributorGameList)
				{
					GameDeal deal = JsonToGameDeal(distributorGameListEntry as Newtonsoft.Json.Linq.JObject);
					game.Deals.Add(deal);
				}
			}

			// The top-level GameId selects the best deal among the distributor entries. With deal
			// IDs 7 and 9 and GameId 9, deal 9 is chosen; with GameId 5, nothing matches and deal
			// 7, the first, is used.
			var bestDealID = jObj["GameId"].ToLong();
			if (game.Deals.Count > 0)
			{
				game.BestDeal = game.Deals.FirstOrDefault(d => d.ID == bestDealID);
				if (game.BestDeal == null)
				{
					game.BestDeal = game.Deals[0]; // Fallback, just to be safe.
				}
			}
			else
			{
				// With no distributor entries, the item object itself is read as a deal, so
				// BestDeal and the single entry in Deals are the same instance and Deals is never
				// left empty.
				game.BestDeal = JsonToGameDeal(jObj); // This "shouldn't happen" but could potentially be some legacy fallback.
				game.Deals.Add(game.BestDeal);
			}

			return game;
		}

		/// <summary>
		/// Converts the JSON to a game object.
		/// </summary>
		/// <param name="jObj">The json.</param>
		/// <returns></returns>
		public static Game JsonToOwnedGame(Newtonsoft.Json.Linq.JObject jObj)
		{
			var j = (dynamic)jObj; // This wrapper makes parsing much easier, while adding a bit of complexity to debugging.
			var game = new Game
			{
				ID = jObj["ItemId"].ToLong(),
				Name = (string)j.ItemTitle,
			};

			Newtonsoft.Json.Linq.JObject coverJObj = jObj["ItemCoverArt"] as Newtonsoft.Json.Linq.JObject;
			if (coverJObj != null)
			{
				game.Cover = JsonToGameCover(coverJObj);
			}

			GameDeal deal = new GameDeal
			{
				Platform = (GamePlatforms)jObj["OwnedPlatform"].ToInt(),
				SourceUrl = (string)j.OwnedPlatformUrl
			};

			game.BestDeal = deal;
			game.Deals.Add(deal);

			return game;
		}

		/// <summary>
		/// Converts the JSON to user settings.
		/// </summary>
		/// <param name="jObj">The json.</param>
		/// <returns></returns>
		public static UserSettings JsonToUserSettings(Newtonsoft.Json.Linq.JObject jObj)
		{
			// Several service fields are "disable" switches and are inverted here.
			// DisablePriceDropped 0 means subscribed to discount notices, 1 means not; ReceiveTime
			// 0 means send instantly.
			return new UserSettings
			{
				IsSubscribeWishlistNotification = (jObj["Notice"].ToInt() == 1),
				IsSubscribeWishlistNotificationDiscount = (jObj["DisablePriceDropped"].ToInt() == 0),
				IsSubscribeWishlistNotificationPromotion = (jObj["DisableLastChance"].ToInt() == 0),
				IsSubscribeWishlistNotificationGameReleased = (jObj["DisableWaitOver"].ToInt() == 0),
				IsWishlistNotificationSendInstantly = (jObj["ReceiveTime"].ToInt() == 0),
				IsSubscribeNewsletter = (jObj["Newsletter"].ToInt() == 1),
				IsSyncLocalGames = (jObj["SyncCortexGames"].ToInt() == 1),
				WishlistPrivacy = (jObj["WishlistPolicy"].ToInt() == 1) ? WishlistPrivacies.Public : WishlistPrivacies.Private,
				Region = jObj["Location"].ToText(),
				Language = DealsLanguageToLanguageTag(jObj["Language"].ToText()),
				ISOCurrencySymbol = (jObj["Currency"].ToText() ?? string.Empty).ToUpperInvariant()
			};
		}

		public static PlatformSyncResult JsonToPlatformSyncResult(Newtonsoft.Json.Linq.JObject jObj)
		{
			PlatformSyncResult result = new PlatformSyncResult();
			var j = (dynamic)jObj;

			// Enum.Parse ignores case here, so "steam" and "Steam" match the same name; text that
			// matches no GamePlatforms name makes it throw.
			result.Platform = (GamePlatforms)Enum.Parse(typeof(GamePlatforms), (string)j.Distributor, true);
			result.GamesNotAvailableOnDeals = (jObj["Title"] as Newtonsoft.Json.Linq.JArray).ToList<string>();
			result.Status = (PlatformSyncStatuses)jObj["Status"].ToInt();

			return result;
		}

		public static GameCover JsonToGameCover(Newtonsoft.Json.Linq.JObject jObj)
		{
			var j = (dynamic)jObj; // This wrapper makes parsing much easier, while adding a bit of complexity to debugging.
			GameCover cover = new GameCover();
			cover.Full = (string)j.FullImageUrl;
			cover.Big = (string)j.BigImageUrl;
			cover.Small = (string)j.SmallImageUrl;

			return cover;
		}

		/// <summary>
		/// Reads one deal from either a distributor list entry or a whole item object. CurrentPrice
		/// and DiscountPrice are both taken from BestPrice.
		/// </summary>
		public static GameDeal JsonToGameDeal(Newtonsoft.Json.Linq.JObject jObj)
		{
			GameDeal gameDeal = new GameDeal();
			gameDeal.ID = jObj["GameId"].ToLong();
			gameDeal.Platform = (GamePlatforms)jObj["Platform"].ToInt();
			gameDeal.CurrentPrice = jObj["BestPrice"].ToDouble();
			gameDeal.OriginalPrice = jObj["OriginalPrice"].ToDouble();
			gameDeal.Discount = jObj["Discount"].ToDouble();
			gameDeal.DiscountPrice = jObj["BestPrice"].ToDouble();
			gameDeal.SourceUrl = jObj["BuyUrl"].ToText();
			gameDeal.IsReleased = (jObj["Unreleased"].ToInt() == 0);
			gameDeal.IsAvailable = (jObj["Unavailable"].ToInt() == 0);

			// The promotion parsers read from this same JSON object, so the promotion fields sit
			// beside the deal fields. Type 3 fills Promotion2, type 6 fills Promotion1, and any
			// other value leaves both unset.
			switch (jObj["PromotionType"].ToInt())
			{
				case 3:
					gameDeal.PromotionType = GamePromotionTypes.Promotion2;
					gameDeal.Promotion2 = JsonToGamePromotion2(jObj);
					break;

				case 6:
					gameDeal.PromotionType = GamePromotionTypes.Promotion1;
					gameDeal.Promotion1 = JsonToGamePromotion1(jObj);
					break;

				default:
					gameDeal.PromotionType = GamePromotionTypes.None;
					break;
			}

			// Only DorneRa deals carry a remaining-unit count; for other platforms the extension
			// stays unset.
			if (gameDeal.Platform == GamePlatforms.DorneRa)
			{
				gameDeal.DorneRaExtension = new GameDealDorneRaExtension();
				gameDeal.DorneRaExtension.RemainingUnitCount = jObj["RemainingUnit"].ToInt();
			}

			return gameDeal;
		}

		public static GamePromotion1 JsonToGamePromotion1(Newtonsoft.Json.Linq.JObject jObj)
		{
			var j = (dynamic)jObj; // This wrapper makes parsing much easier, while adding a bit of complexity to debugging.
			GamePromotion1 promotion = new GamePromotion1();
			promotion.ID = jObj["PromotionCouponId"].ToLong();

			promotion.Title = (string)j.PromotionTitle;

			// A giveaway is marked by the value 2, not 1 as in the other flags in this class.
			promotion.IsGiveaway = (jObj["IsGiveawayCoupon"].ToInt() == 2);

			promotion.TotalCouponCount = jObj["TotalCoupons"].ToLong();
			promotion.RemainingCouponCount = jObj["RemainingCoupons"].ToLong();

			var _ExpirationTime = jObj["GamePromotionTime"].ToDateTime();
			// Both the expiry time and the close time use the same UTC-to-local conversion, with
			// MinValue passed through unchanged.
			promotion.ExpirationTime = (_ExpirationTime != DateTime.MinValue) ? TimeZoneInfo.ConvertTimeFromUtc(_ExpirationTime, TimeZoneInfo.Local) : DateTime.MinValue;

			var _ClosedTime = jObj["CouponCloseTime"].ToDateTime();
			promotion.ClosedTime = (_ClosedTime != DateTime.MinValue) ? TimeZoneInfo.ConvertTimeFromUtc(_ClosedTime, TimeZoneInfo.Local) : DateTime.MinValue;

			promotion.IsShowCouponCount = (jObj["ShowCouponLeft"].ToInt() == 1);

			promotion.CouponInstruction = (string)j.UseDescription;

			return promotion;
		}

		/// <summary>
		/// Reads only the ID, title and description; the coupon ID comes from CouponId, not the
		/// PromotionCouponId field that Promotion1 uses.
		/// </summary>
		public static GamePromotion2 JsonToGamePromotion2(Newtonsoft.Json.Linq.JObject jObj)
		{
			var j = (dynamic)jObj; // This wrapper makes parsing much easier, while adding a bit of complexity to debugging.
			GamePromotion2 promotion = new GamePromotion2();
			promotion.ID = jObj["CouponId"].ToLong();
			promotion.Title = (string)j.PromotionTitle;
			promotion.Description = (string)j.PromotionNewCouponDescription;

			return promotion;
		}

		/// <summary>
		/// Each array element gives one base currency and its rates to other currencies, with every
		/// code upper-cased. For example,
		/// {"Currency":"usd","ExchangeRateList":[{"Currency":"eur","Rate":0.9}]} yields symbol USD
		/// with Rates["EUR"] = 0.9.
		/// </summary>
		public static List<ExchangeRate> JsonToExchangeRates(Newtonsoft.Json.Linq.JArray jArray)
		{
			List<ExchangeRate> results = new List<ExchangeRate>();
			foreach (var v in jArray)
			{
				ExchangeRate exchangeRate = new ExchangeRate();
				exchangeRate.ISOCurrencySymbol = (v["Currency"].ToText() ?? string.Empty).ToUpperInvariant();

				// When an element has no ExchangeRateList array, no rates are added, but the
				// currency is still included in the results.
				Newtonsoft.Json.Linq.JArray exchangeRateListJArr = v["ExchangeRateList"] as Newtonsoft.Json.Linq.JArray;
				if (exchangeRateListJArr != null)
				{
					foreach (Newtonsoft.Json.Linq.JToken exchangeRateListToken in exchangeRateListJArr)
					{
						string key = (exchangeRateListToken["Currency"].ToText() ?? string.Empty).ToUpperInvariant();
						double value = exchangeRateListToken["Rate"].ToDouble();

						exchangeRate.Rates.Add(key, value);
					}
				}

				results.Add(exchangeRate);
			}

			return results;
		}

		#endregion


		#region Private Functions

		/// <summary>
		/// Converts the service's underscore codes to hyphenated tags, ignoring case, so "PT_BR"
		/// becomes "pt" and "zh_cn" becomes "zh-cn". Any other value, including null, is returned
		/// unchanged.
		/// </summary>
		public static string DealsLanguageToLanguageTag(string dealsLanguage)
		{
			if (string.Equals("pt_br", dealsLanguage, StringComparison.InvariantCultureIgnoreCase))
			{
				dealsLanguage = "pt";
			}
			else if (string.Equals("zh_cht", dealsLanguage, StringComparison.InvariantCultureIgnoreCase))
			{
				dealsLanguage = "zh-cht";
			}
			else if (string.Equals("zh_cn", dealsLanguage, StringComparison.InvariantCultureIgnoreCase))
			{
				dealsLanguage = "zh-cn";
			}

			return dealsLanguage;
		}

		/// <summary>
		/// Reverses DealsLanguageToLanguageTag for the same three codes, restoring the service's
		/// upper-case suffixes, so "pt" becomes "pt_BR". Other tags are passed through unchanged.
		/// </summary>
		public static string LanguageTagToDealsLanguage(string languageTag)
		{
			if (string.Equals("pt", languageTag, StringComparison.InvariantCultureIgnoreCase))
			{
				languageTag = "pt_BR";
			}
			else if (string.Equals("zh-cht", languageTag, StringComparison.InvariantCultureIgnoreCase))
			{
				languageTag = "zh_CHT";
			}
			else if (string.Equals("zh-cn", languageTag, StringComparison.InvariantCultureIgnoreCase))
			{
				languageTag = "zh_CN";
			}

			return languageTag;
		}

		#endregion
	}
}
