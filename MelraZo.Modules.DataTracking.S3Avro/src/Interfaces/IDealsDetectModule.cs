/*
 * Tracking contract for the deals area. It covers the wishlist notification setting at init and on
 * change, searches by key, and per-game actions: comments with a grade, price comparison, cover
 * and price feedback, buy-page visits with distributor and URL, sharing, and wishlist edits.
 */
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IDealsDetectModule : IDetectModule
    {
        void InitSetting(bool isNotifyWishlistGame);
        void Search(string key);
        void ChangeSetting(bool isNotifyWishlistGame);

        void AddComment(string gameName, double grade);
        void ComparePrice(string gameName);
        void FeedbackCover(string gameName);
        void FeedbackPrice(string gameName);
        void NavigateToBuyPage(string gameName, string distributor, string url);
        void Share(string gameName, SharingSocialNetworks socialNetwork);
        void AddToWishlist(string gameName);
        void RemoveFromWishlist(string gameName);
        /// <summary>
        /// Recommended and related clicks carry a numeric game id as well as the name, plus which
        /// kind of click it was.
        /// </summary>
        void RecommendedGamesClick(int gameId, string gameName, DealsGameClickTypes type);
        void RelatedGamesClick(int gameId, string gameName, DealsGameClickTypes type);
    }
}
