using System;

namespace MelraZo.Interfaces.Games.Models
{
    /// <summary>
    /// Game equality follows ID, not the other properties, so two copies of one game with different
    /// nick names or settings still compare equal.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// Gets or sets the work directory.
        /// </summary>
        public string WorkDirectory { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Alias of the game.
        /// </summary>
        public string NickName { get; set; }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public GameID ID { get; set; }

        /// <summary>
        /// Gets or sets the cover.
        /// </summary>
        public GameCover Cover { get; set; }

        /// <summary>
        /// Gets or sets the last played time.
        /// </summary>
        public DateTime LastPlayedTime { get; set; }
        /// <summary>
        /// Gets or sets the launch path.
        /// </summary>
        public string LaunchPath { get; set; }

        /// <summary>
        /// Gets or sets the launch params.
        /// </summary>
        public string LaunchParams { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [overlay supported].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [overlay supported]; otherwise, <c>false</c>.
        /// </value>
        public bool OverlaySupported { get; set; }

        /// <summary>
        /// Gets or sets the platform of the game.
        /// </summary>
        public GamePlatforms Platform { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is overlay on.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is overlay on; otherwise, <c>false</c>.
        /// </value>
        public bool IsOverlayON { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is hidden.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is hidden; otherwise, <c>false</c>.
        /// </value>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is favorited.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is favorited; otherwise, <c>false</c>.
        /// </value>
        public bool IsFavorited { get; set; }

        /// <summary>
        /// Gets or sets the total playing time.
        /// </summary>
        public TimeSpan TotalPlayedTime { get; set; }

        /// <summary>
        /// Gets or sets the monitor work path.
        /// </summary>
        /// <value>
        /// The monitor work path.
        /// </value>
        public string MonitorWorkPath { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [gamepad supported].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [gamepad supported]; otherwise, <c>false</c>.
        /// </value>
        public bool GamepadSupported { get; set; }

        /// <summary>
        /// These names match the property names and serve as the PropertyName in
        /// GameSettingChangedEventArgs; a renamed property must also change its string here.
        /// </summary>
        public static readonly string WorkDirectoryPropertyName = "WorkDirectory";
        public static readonly string NamePropertyName = "Name";
        public static readonly string NickNamePropertyName = "NickName";
        public static readonly string IDPropertyName = "ID";
        public static readonly string CoverPropertyName = "Cover";
        public static readonly string LastPlayedTimePropertyName = "LastPlayedTime";
        public static readonly string LaunchPathPropertyName = "LaunchPath";
        public static readonly string LaunchParamsPropertyName = "LaunchParams";
        public static readonly string OverlaySupportedPropertyName = "OverlaySupported";
        public static readonly string PlatformPropertyName = "Platform";
        public static readonly string IsOverlayONPropertyName = "IsOverlayON";
        public static readonly string IsHiddenPropertyName = "IsHidden";
        public static readonly string IsFavoritedPropertyName = "IsFavorited";
        public static readonly string TotalPlayedTimePropertyName = "TotalPlayedTime";
        public static readonly string MonitorWorkPathPropertyName = "MonitorWorkPath";
        /// <summary>
        /// IsRunning and the ZSilver entries are listed here too, so the set of names covers every
        /// property that can be reported as changed.
        /// </summary>
        public static readonly string IsRunningPropertyName = "IsRunning";
        public static readonly string GamepadSupportedPropertyName = "GamepadSupported";
        public static readonly string MinutelyZSilverRatePropertyName = "MinutelyZSilverRate";
        public static readonly string ShowZSilverDoubleFlagPropertyName = "ShowZSilverDoubleFlag";
        public static readonly string ShowZSilverFeaturedFlagPropertyName = "ShowZSilverFeaturedFlag";
        public static readonly string ShowZsilverLabelPropertyName = "ShowZsilverLabel";


        /// <summary>
        /// 获取或设置Zsilver排行榜页面上，每分钟游戏时间能得到的ZSILVER数量
        /// </summary>
        public double MinutelyZSilverRate { get; set; }


        /// <summary>
        /// 获取或设置是否显示Zsilver积分是 双倍翻翻乐 的标志
        /// </summary>
        public bool ShowZSilverDoubleFlag { get; set; }


        /// <summary>
        /// 获取或设置是否显示Zsilver积分是 热门活动 的标志
        /// </summary>
        public bool ShowZSilverFeaturedFlag { get; set; }


        /// <summary>
        /// 获取或设置否显示Zsilver积分的Label
        /// </summary>
        public bool ShowZsilverLabel { get; set; }


        /// <summary>
        /// 启动地址
        /// </summary>
        public string LaunchUrl { get; set; }

        /// <summary>
        /// Holds several executable strings per game, so one game can be matched by more than one
        /// process.
        /// </summary>
        public string[] MonitorEXEStr { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is running.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is running; otherwise, <c>false</c>.
        /// </value>
        public bool IsRunning{ get; set; }

        #region METHODS

        /// <summary>
        /// 浅拷贝游戏对象.
        /// </summary>
        /// <returns>返回副本对象</returns>
        public Game Clone()
        {
            // Shallow copy: ID, Cover and MonitorEXEStr stay shared with the original, so changing
            // their contents changes both games.
            return this.MemberwiseClone() as Game;
        }

        public Game()
            : base()
        {
            // ID is set here so equality and hashing normally go through GameID rather than
            // LaunchPath.
            this.ID = new GameID();
        }
       
        #endregion
     

        public override bool Equals(object other)
        {
            Game otherGame = other as Game;
            if (otherGame == null)
            {
                return false;
            }                

            // Delegates to operator ==, so Equals and == always agree.
            return this == otherGame;
        }

        public static bool operator ==(Game firstGame, Game secondGame)
        {
            if (object.ReferenceEquals(firstGame, null) && object.ReferenceEquals(secondGame, null))
            {
                return true;
            }
            else if (object.ReferenceEquals(firstGame, null) || object.ReferenceEquals(secondGame, null))
            {
                return false;
            }
            // Only when both IDs are null does the launch path decide, compared case-insensitively
            // as Windows paths are.
            if (null == firstGame.ID && secondGame.ID == null)
            {
                return String.Equals(firstGame.LaunchPath, secondGame.LaunchPath, StringComparison.OrdinalIgnoreCase);
            }
            // If only one ID is null this yields false, as GameID's operator treats one null side
            // as unequal.
            return firstGame.ID == secondGame.ID;
        }

        public static bool operator !=(Game firstGame, Game secondGame)
        {
            return !(firstGame == secondGame);
        }

        public override int GetHashCode()
        {
            if (ID == null)
            {
                // Must agree with the launch path fallback in ==; a null LaunchPath hashes as an
                // empty string.
                return (this.LaunchPath ?? string.Empty).GetHashCode();
            }
            // GameID's hash favours GameGUID, then DealsID, matching its own Equals.
            return this.ID.GetHashCode();
        }


    }
}
