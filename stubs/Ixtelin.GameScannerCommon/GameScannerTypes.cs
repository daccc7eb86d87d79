// Stand-in for the game scanner's shared types (Ixtelin.GameScannerCommon, not shipped):
// only the members the games service calls.
using System;
using System.Collections.Generic;

namespace Ixtelin.GameScannerCommon.GameSignature
{
    /// <summary>
    /// Store or place a game entry came from.
    /// </summary>
    public enum GameSourceEx
    {
        Empty,
        Origin,
        Steam,
        Battlenet,
        Uplay,
        Windows,
        Utorrent,
        GOG,
        EpicGames,
        Xbox,
        Rockstar,
        Manual,
    }
}

namespace Ixtelin.GameScannerCommon.Common
{
    /// <summary>
    /// One game entry as the game manager keeps it.
    /// </summary>
    [Serializable]
    public class GameSignature
    {
        /// <summary>
        /// Lets callers write GameSignature.GameSourceEx.Manual for the source of games added by hand.
        /// </summary>
        public static class GameSourceEx
        {
            public const global::Ixtelin.GameScannerCommon.GameSignature.GameSourceEx Manual = global::Ixtelin.GameScannerCommon.GameSignature.GameSourceEx.Manual;
        }

        [Flags]
        public enum DetectMethod
        {
            HARD_DRIVERS = 1,
            XML = 2,
        }

        public Guid EntryGUID { get; set; }
        public string DisplayName { get; set; }
        public string DisplayIconPath { get; set; }
        public string LaunchExe { get; set; }
        public string LaunchParams { get; set; }
        public string LaunchUrl { get; set; }
        public string LaunchHelper { get; set; }
        public string DefaultFolder { get; set; }
        public string DefaultFolder32 { get; set; }
        public string DefaultFolderExe { get; set; }
        public string DefaultFolderExe32 { get; set; }
        public string DefaultExe32 { get; set; }
        public string DefaultExe64 { get; set; }
        public bool OverlayEnabled { get; set; }
        public global::Ixtelin.GameScannerCommon.GameSignature.GameSourceEx SourceEx { get; set; }
        public DetectMethod DetectingMethod { get; set; }
    }
}

namespace Ixtelin.GameScannerCommon
{
    /// <summary>
    /// The application presenting itself to the game manager.
    /// </summary>
    public enum AppName
    {
        NAME_2,
    }

    public enum GameScannerErrorCode
    {
        Success,
        NAME_ALREADY_USED,
        ENTRY_ALREADY_EXIST,
        ENTRY_NOT_FOUND,
        INVALID_PARAMETER,
    }

    public enum EgidDownloadStatus
    {
        DownloadSucceeded,
    }

    /// <summary>
    /// Handle on one entry, used to read and change its settings.
    /// </summary>
    public class GameInfo
    {
        public GameInfo(Common.GameSignature gameSignature)
        {
            this.GameSignature = gameSignature;
        }

        public Common.GameSignature GameSignature { get; private set; }

        public bool IsNullOrEmptyInfo()
        {
            return this.GameSignature == null || this.GameSignature.EntryGUID == Guid.Empty;
        }
    }

    /// <summary>
    /// The user's settings of one entry.
    /// </summary>
    [Serializable]
    public class GameSettings
    {
        public Guid EntryGUID { get; set; }
        public string ATT_UserLaunchParams { get; set; }
        public int ATT_UserTotalPlayedTime { get; set; }
        public DateTime ATT_UserLastInteractTime { get; set; }
        public bool ATT_IsFavorite { get; set; }
        public bool ATT_IsHidden { get; set; }
        public string ATT_DisplayAlias { get; set; }
        public string ATT_WorkingDirectory { get; set; }
        public string ATT_GameColor { get; set; }
        public List<AppName> ATT_OverlayOnApps { get; set; } = new List<AppName>();

        public bool GetIsOverlayOn(AppName appName)
        {
            return this.ATT_OverlayOnApps.Contains(appName);
        }
    }

    /// <summary>
    /// Catalogue information of an entry (cover art, gamepad support).
    /// </summary>
    public class ExtendedGameInfo
    {
        public Guid EntryGUID { get; set; }
        public string GameTitle { get; set; }
        public string CoverArt { get; set; }
        public string CoverArtMaxine { get; set; }
        public bool GamepadSupport { get; set; }
    }
}
