/*
 * String keys for pages, grouped by feature area, and in a second class the names of parameters
 * tied to those pages. Lookups compare strings, so the value is what counts. Every PageNames value
 * repeats its own identifier except Games_ZsliverRewardInfo, and every PageParameterNames value is
 * the bare key without its page prefix.
 */
namespace MelraZo.Common.Navigation
{
    public static class PageNames
    {
        #region GlobalSearch

        public const string GlobalSearch_Detail = "GlobalSearch_Detail";

        #endregion

        #region Settings

        /// <summary>
        /// This has the same string as RegionNames.Settings, so a lookup that mixes page and region
        /// names cannot tell the two apart by value.
        /// </summary>
        public const string Settings = "Settings";

        public const string Settings_General = "Settings_General";

        public const string Settings_About = "Settings_About";

        public const string Settings_Feedback = "Settings_Feedback";

        public const string Settings_Notification = "Settings_Notification";

        #endregion

        #region Account

        /// <summary>
        /// The login group has one general entry followed by three more Account_*Login entries.
        /// </summary>
        public const string Account_Login = "Account_Login";

        public const string Account_PandaLogin = "Account_PandaLogin";

        public const string Account_DouyuLogin = "Account_DouyuLogin";

        public const string Account_AzubuLogin = "Account_AzubuLogin";

        #endregion

        #region Account Settings

        /// <summary>
        /// The Account_Settings_ keys form their own group, apart from the top-level Settings_
        /// pages above.
        /// </summary>
        public const string Account_Settings_Accounts = "Account_Settings_Accounts";

        public const string Account_Settings_Profile = "Account_Settings_Profile";

        #endregion

        #region Games

        /// <summary>
        /// As with Settings, Deals, Rewards, Gamecaster and Booster, the bare area name comes first
        /// and the prefixed entries follow.
        /// </summary>
        public const string Games = "Games";

        public const string Games_MyGames = "Games_MyGames";

        public const string Games_GameDashboard = "Games_GameDashboard";

        public const string Games_PostGame = "Games_PostGame";

        public const string Games_ZsilverGameStartInfo = "Games_ZsilverGameStartInfo";

        /// <summary>
        /// The value drops the Games_ prefix and reads ZsliverRewardInfo, which is spelled
        /// differently from Zsilver in the entry above. Callers must use the constant, not a string
        /// built from the identifier.
        /// </summary>
        public const string Games_ZsliverRewardInfo = "ZsliverRewardInfo";

        public const string Games_FPSOperation = "Games_FPSOperation";

        public const string Games_FPSBackgroundPosition = "Games_FPSBackgroundPosition";

        public const string Games_UninstalledGameDashboard = "Games_UninstalledGameDashboard";

        public const string Games_SearchCard = "Games_SearchCard";

        public const string Games_SearchModule = "Games_SearchModule";

        #endregion

        #region Deals

        /// <summary>
        /// Besides page entries, the Deals group holds names ending in Widget, SearchCard and
        /// SearchModule, a SystemNotification and a NotificationDialog, all in the same string
        /// space.
        /// </summary>
        public const string Deals = "Deals";

        public const string Deals_Settings = "Deals_Settings";

        public const string Deals_Featured = "Deals_Featured";

        public const string Deals_Exclusives = "Deals_Exclusives";

        public const string Deals_AllGames = "Deals_AllGames";

        public const string Deals_Recommended = "Deals_Recommended";

        public const string Deals_Wishlist = "Deals_Wishlist";

        public const string Deals_GameDetail = "Deals_GameDetail";

        public const string Deals_GeneralPage = "Deals_GeneralPage";

        public const string Deals_DLCsWidget = "Deals_DLCsWidget";

        public const string Deals_SimilarGamesWidget = "Deals_SimilarGamesWidget";

        public const string Deals_GameInfoWidget = "Deals_GameInfoWidget";

        public const string Deals_GameRewardWidget = "Deals_GameRewardWidget";

        public const string Deals_SearchCard = "Deals_SearchCard";

        public const string Deals_SearchModule = "Deals_SearchModule";

        public const string Deals_DailySigninZSilverSystemNotification = "Deals_DailySigninZSilverSystemNotification";

        public const string Deals_GameLaunchZSilverNotificationDialog = "Deals_GameLaunchZSilverNotificationDialog";

        #endregion

        #region Achievements

        /// <summary>
        /// These sit in the Achievements region, but both names use the Rewards prefix.
        /// </summary>
        public const string Rewards = "Rewards";

        public const string Rewards_Achievements = "Rewards_Achievements";

        #endregion

        #region Gamecaster

        public const string Gamecaster = "Gamecaster";

        public const string Gamecaster_InGame = "Gamecaster_InGame";

        public const string Gamecaster_Media = "Gamecaster_Media";

        public const string Gamecaster_ShortcutKeys = "Gamecaster_ShortcutKeys";

        public const string Gamecaster_StreamDetail = "Gamecaster_StreamDetail";

        public const string Gamecaster_CaptureDetail = "Gamecaster_CaptureDetail";

        public const string Gamecaster_DeviceDetail = "Gamecaster_DeviceDetail";

        public const string Gamecaster_ControlPanel = "Gamecaster_ControlPanel";

        public const string Gamecaster_BuyPro = "Gamecaster_BuyPro";

        /// <summary>
        /// Kept in the Gamecaster group even though its prefix is AppNotification_.
        /// </summary>
        public const string AppNotification_UploadingToSNS = "AppNotification_UploadingToSNS";

        #endregion

        #region Booster

        public const string Booster = "Booster";

        public const string Booster_Boost = "Booster_Boost";

        public const string Booster_BoostEx = "Booster_BoostEx";

        public const string Booster_MyRIG = "Booster_MyRIG";

        public const string Booster_GenerateDiagnose = "Booster_GenerateDiagnose";

        public const string Booster_Defrag = "Booster_Defrag";

        public const string Booster_Tweak = "Booster_Tweak";

        public const string Booster_BoostConfig = "Booster_BoostConfig";

        public const string Booster_BoostPopUp = "Booster_BoostPopUp";

        public const string Booster_BoostSystemMessage = "Booster_BoostSystemMessage";

        #endregion
    }

    /// <summary>
    /// Parameter keys grouped by the page whose name prefixes them. Each value is only the suffix,
    /// so Deals_GeneralPage_Url is "Url", and identical suffixes in different groups would map to
    /// the same key.
    /// </summary>
    public static class PageParameterNames
    {

        #region Deals_GameInfoWidget

        public const string Deals_GameInfoWidget_IsInstalledGame = "IsInstalledGame";

        public const string Deals_GameInfoWidget_GameName = "GameName";

        public const string Deals_GameInfoWidget_DealsGameID = "DealsGameID";

        #endregion

        #region Deals_GeneralPage

        public const string Deals_GeneralPage_Url = "Url";

        public const string Deals_GeneralPage_IsAddRegion = "IsAddRegion";

        #endregion

        #region Deals_AllGame

        /// <summary>
        /// Key and CategoryID are filed under Deals_AllGame, while the page constant above is named
        /// Deals_AllGames.
        /// </summary>
        public const string Deals_AllGame_Key = "Key";

        public const string Deals_AllGame_CategoryID = "CategoryID";

        #endregion

        #region Deals_GameDetail

        /// <summary>
        /// GameID here and DealsGameID in the GameInfoWidget group are different keys, so the two
        /// pages do not share a parameter name.
        /// </summary>
        public const string Deals_GameDetail_GameID = "GameID";

        #endregion

        #region Deals_GameRewardWidget

        public const string Deals_GameRewardWidget_GameEntryID = "GameEntryID";

        #endregion
    }
}
