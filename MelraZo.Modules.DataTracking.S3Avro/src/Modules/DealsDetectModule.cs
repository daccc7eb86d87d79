/*
 * Records user activity in the deals feature as ten streams of timestamped events, one list and
 * one Avro file per kind of event. Most methods add a record for every call. AddComment,
 * RecommendedGamesClick and RelatedGamesClick first remove a matching earlier record, so each of
 * those lists keeps only the latest entry per key. SerializeAvroDataToFileAync starts a write
 * through dcsService for every list that is not empty, and returns a task that completes when all
 * of them finish. Clear empties all ten lists. Writing does not empty them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelraZo.Common.Common;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    class DealsDetectModule : BaseDetectModule, IDealsDetectModule
    {
        #region Constants

        const string DealsSettingDataFilePath = "DealsSetting.avro";
        const string DealsSearchDataFilePath = "DealsSearch.avro";
        const string DealsAddCommentDataFilePath = "DealsAddComment.avro";
        const string DealsComparePriceDataFilePath = "DealsComparePrice.avro";
        const string DealsFeedbackDataFilePath = "DealsFeedback.avro";
        const string DealsNavigateToBuyPageDataFilePath = "DealsNavigateToBuyPage.avro";
        const string DealsShareDataFilePath = "DealsShare.avro";
        const string DealsWishlistDataFilePath = "DealsWishlist.avro";
        const string DealsRecommendedDataFilePath = "DealsRecommended.avro";
        const string DealsRelatedGamesDataFilePath = "DealsRelatedGames.avro";

        #endregion // Constants

        #region Fields

        /// <summary>
        /// Each list pairs with one file name constant above. Settings and wishlist share one list
        /// for two action types: Init or Changed, and Add or Remove. Feedback shares one list for
        /// Cover and Price.
        /// </summary>
        IList<DealsSetting> _settings = new List<DealsSetting>();
        IList<DealsSearch> _searchs = new List<DealsSearch>();
        IList<DealsAddComment> _addComments = new List<DealsAddComment>();
        IList<DealsComparePrice> _comparePrices = new List<DealsComparePrice>();
        IList<DealsFeedback> _feedbacks = new List<DealsFeedback>();
        IList<DealsNavigateToBuyPage> _navigateToBuyPages = new List<DealsNavigateToBuyPage>();
        IList<DealsShare> _shares = new List<DealsShare>();
        IList<DealsWishlist> _wishlists = new List<DealsWishlist>();
        IList<DealsRecommended> _recommended = new List<DealsRecommended>();
        IList<DealsRelatedGames> _relatedGames = new List<DealsRelatedGames>();

        #endregion // Fields

        #region Overrides

        /// <summary>
        /// All ten paths are built up front, even for lists that will not be written.
        /// </summary>
        public override Task SerializeAvroDataToFileAync()
        {
            string settingPath = System.IO.Path.Combine(Directory, DealsSettingDataFilePath);
            string searchPath = System.IO.Path.Combine(Directory, DealsSearchDataFilePath);
            string addCommentPath = System.IO.Path.Combine(Directory, DealsAddCommentDataFilePath);
            string comparePricePath = System.IO.Path.Combine(Directory, DealsComparePriceDataFilePath);
            string feedbackPath = System.IO.Path.Combine(Directory, DealsFeedbackDataFilePath);
            string navigateToBuyPagePath = System.IO.Path.Combine(Directory, DealsNavigateToBuyPageDataFilePath);
            string sharePath = System.IO.Path.Combine(Directory, DealsShareDataFilePath);
            string wishlistPath = System.IO.Path.Combine(Directory, DealsWishlistDataFilePath);
            string recommendedPath = System.IO.Path.Combine(Directory, DealsRecommendedDataFilePath);
            string relatedGamesPath = System.IO.Path.Combine(Directory, DealsRelatedGamesDataFilePath);

            // Each write is started without being awaited. The writes may therefore overlap, and
            // one failing write does not stop the others from starting.
            List<Task> tasks = new List<Task>();
            if (_settings.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_settings, S3AvroService.Metas, settingPath));
            }

            if (_searchs.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_searchs, S3AvroService.Metas, searchPath));
            }

            if (_addComments.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_addComments, S3AvroService.Metas, addCommentPath));
            }

            if (_comparePrices.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_comparePrices, S3AvroService.Metas, comparePricePath));
            }

            if (_feedbacks.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_feedbacks, S3AvroService.Metas, feedbackPath));
            }

            if (_navigateToBuyPages.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_navigateToBuyPages, S3AvroService.Metas, navigateToBuyPagePath));
            }

            if (_shares.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_shares, S3AvroService.Metas, sharePath));
            }

            if (_wishlists.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_wishlists, S3AvroService.Metas, wishlistPath));
            }

            if (_recommended.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_recommended, S3AvroService.Metas, recommendedPath));
            }

            if (_relatedGames.Count > 0)
            {
                tasks.Add(dcsService.SerializeAvroDataToFileAync(_relatedGames, S3AvroService.Metas, relatedGamesPath));
            }

            if (tasks.Count > 0)
            {
                // Task.WhenAll completes after every write has finished. If any of them faulted,
                // the combined task faults too.
                return Task.WhenAll(tasks);
            }

            // If every list was empty, no write is started and an already completed task is
            // returned.
            return Task.FromResult(default(bool));
        }

        /// <summary>
        /// Every list is emptied, including the ones for keyed records, so the next batch starts
        /// with no earlier entries to replace.
        /// </summary>
        public override void Clear()
        {
            _settings.Clear();
            _searchs.Clear();
            _addComments.Clear();
            _comparePrices.Clear();
            _feedbacks.Clear();
            _navigateToBuyPages.Clear();
            _shares.Clear();
            _wishlists.Clear();
            _recommended.Clear();
            _relatedGames.Clear();
        }

        #endregion // Overrides

        #region Methods

        /// <summary>
        /// InitSetting and ChangeSetting add to the same list and differ only in ActionType.
        /// Neither replaces an earlier setting record.
        /// </summary>
        public void InitSetting(bool isNotifyWishlistGame)
        {
            DealsSetting setting = new DealsSetting();
            setting.Timestamp = S3AvroFormater.GetUtcNow();
            setting.ActionType = DealsSettingActionTypes.Init;
            setting.IsEnableWishlistNotification = isNotifyWishlistGame;

            _settings.Add(setting);
        }

        /// <summary>
        /// The key is stored exactly as given; null is not turned into an empty string here, unlike
        /// in the basic data module. Repeated searches for the same key each add a record.
        /// </summary>
        public void Search(string key)
        {
            DealsSearch search = new DealsSearch();
            search.Timestamp = S3AvroFormater.GetUtcNow();
            search.Key = key;

            _searchs.Add(search);
        }

        public void ChangeSetting(bool isNotifyWishlistGame)
        {
            DealsSetting setting = new DealsSetting();
            setting.Timestamp = S3AvroFormater.GetUtcNow();
            setting.ActionType = DealsSettingActionTypes.Changed;
            setting.IsEnableWishlistNotification = isNotifyWishlistGame;

            _settings.Add(setting);
        }

        /// <summary>
        /// At most one comment record is kept for each game name, and it holds the most recent
        /// grade, moved to the end of the list. For example, calls for ("A", 3), then ("B", 4),
        /// then ("A", 5) leave [B 4, A 5].
        /// </summary>
        public void AddComment(string gameName, double grade)
        {
            // The match uses string equality, so names that differ only in case count as different
            // games.
            var currentRecord = _addComments.FirstOrDefault(m => m.GameName == gameName);
            if (currentRecord != null)
            {
                _addComments.Remove(currentRecord);
            }

            DealsAddComment addComment = new DealsAddComment();
            addComment.GameName = gameName;
            addComment.Grade = grade;
            addComment.Timestamp = S3AvroFormater.GetUtcNow();

            _addComments.Add(addComment);
        }

        public void ComparePrice(string gameName)
        {
            DealsComparePrice comparePrice = new DealsComparePrice();
            comparePrice.GameName = gameName;
            comparePrice.Timestamp = S3AvroFormater.GetUtcNow();

            _comparePrices.Add(comparePrice);
        }

        /// <summary>
        /// FeedbackCover and FeedbackPrice write to the same list and differ only in
        /// DealsFeedbackType. Neither one removes duplicates.
        /// </summary>
        public void FeedbackCover(string gameName)
        {
            DealsFeedback feedback = new DealsFeedback();
            feedback.Timestamp = S3AvroFormater.GetUtcNow();
            feedback.GameName = gameName;
            feedback.DealsFeedbackType = DealsFeedbackTypes.Cover;

            _feedbacks.Add(feedback);
        }

        public void FeedbackPrice(string gameName)
        {
            DealsFeedback feedback = new DealsFeedback();
            feedback.Timestamp = S3AvroFormater.GetUtcNow();
            feedback.GameName = gameName;
            feedback.DealsFeedbackType = DealsFeedbackTypes.Price;

            _feedbacks.Add(feedback);
        }

        /// <summary>
        /// Every navigation is kept, even repeats for the same game and distributor.
        /// </summary>
        public void NavigateToBuyPage(string gameName, string distributor, string url)
        {
            DealsNavigateToBuyPage navigateToBuyPage = new DealsNavigateToBuyPage();
            navigateToBuyPage.Distributor = distributor;
            navigateToBuyPage.GameName = gameName;
            navigateToBuyPage.Timestamp = S3AvroFormater.GetUtcNow();
            navigateToBuyPage.Url = url;

            _navigateToBuyPages.Add(navigateToBuyPage);
        }

        public void Share(string gameName, SharingSocialNetworks socialNetwork)
        {
            DealsShare share = new DealsShare();
            share.Timestamp = S3AvroFormater.GetUtcNow();
            share.GameName = gameName;
            share.SocialNetwork = socialNetwork;

            _shares.Add(share);
        }

        public void AddToWishlist(string gameName)
        {
            DealsWishlist wishlist = new DealsWishlist();
            wishlist.Timestamp = S3AvroFormater.GetUtcNow();
            wishlist.GameName = gameName;
            wishlist.ActionType = DealsWishlistActionTypes.Add;

            _wishlists.Add(wishlist);
        }

        /// <summary>
        /// A removal is stored as its own Remove record. It does not delete the earlier Add record,
        /// so adding a game and then removing it leaves two records in the next write.
        /// </summary>
        public void RemoveFromWishlist(string gameName)
        {
            DealsWishlist wishlist = new DealsWishlist();
            wishlist.Timestamp = S3AvroFormater.GetUtcNow();
            wishlist.GameName = gameName;
            wishlist.ActionType = DealsWishlistActionTypes.Remove;

            _wishlists.Add(wishlist);
        }

        /// <summary>
        /// The key here is the pair of game id and click type, so the same game can keep one record
        /// for each click type. For example, two clicks of the same type on game 7 leave one record
        /// with the later timestamp. A click of a different type on game 7 is added beside it.
        /// </summary>
        public void RecommendedGamesClick(int gameId, string gameName, DealsGameClickTypes type)
        {
            var currentRecord = _recommended.FirstOrDefault(m => m.GameId == gameId && m.ActionType == type);
            if (currentRecord != null)
            {
                _recommended.Remove(currentRecord);
            }

            DealsRecommended recommended = new DealsRecommended();
            recommended.Timestamp = S3AvroFormater.GetUtcNow();
            recommended.GameId = gameId;
            recommended.GameName = gameName;
            recommended.ActionType = type;

            _recommended.Add(recommended);
        }

        /// <summary>
        /// This follows the same rule as RecommendedGamesClick, keyed on game id and click type.
        /// The list is separate, so the same game can appear in both lists.
        /// </summary>
        public void RelatedGamesClick(int gameId, string gameName, DealsGameClickTypes type)
        {
            var currentRecord = _relatedGames.FirstOrDefault(m => m.GameId == gameId && m.ActionType == type);
            if (currentRecord != null)
            {
                _relatedGames.Remove(currentRecord);
            }

            DealsRelatedGames relatedGames = new DealsRelatedGames();
            relatedGames.Timestamp = S3AvroFormater.GetUtcNow();
            relatedGames.GameId = gameId;
            relatedGames.GameName = gameName;
            relatedGames.ActionType = type;

            _relatedGames.Add(relatedGames);
        }

        #endregion // Methods
    }
}
