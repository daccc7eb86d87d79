using System;

namespace MelraZo.Interfaces.Games.Models
{
    /// <summary>
    /// Types of game's cover.
    /// </summary>
    public enum GameCoverTypes
    {
        /// <summary>
        /// Icon
        /// </summary>
        Icon,
        /// <summary>
        /// 系统自带
        /// </summary>
        DefaultCover,
        /// <summary>
        /// 自定义本地
        /// </summary>
        CustomCover,
    }

    /// <summary>
    /// Platforms that game on.
    /// </summary>
    public enum GamePlatforms
    {
        /// <summary>
        /// The direct
        /// </summary>
        Direct,
        /// <summary>
        /// The origin
        /// </summary>
        Origin,
        /// <summary>
        /// The steam
        /// </summary>
        Steam,
        /// <summary>
        /// Gamefly
        /// </summary>
        GameFly,
        /// <summary>
        /// The unkown
        /// </summary>
        Unkown,
        /// <summary>
        /// BattleNet
        /// </summary>
        BattleNet,
        /// <summary>
        /// Uplay
        /// </summary>
        Uplay,
        /// <summary>
        /// Nexon
        /// </summary>
        Nexon,
        /// <summary>
        /// Goggalaxy
        /// </summary>
        Goggalaxy,
        /// <summary>
        /// Garena
        /// </summary>
        Garena,
        /// <summary>
        /// ARC
        /// </summary>
        ARC,
        Utorrent,
        EpicGames,
        Xbox,
        Rockstar,
    }

    /// <summary>
    /// The OS platforms
    /// </summary>
    public enum GameOSPlatforms
    {
        /// <summary>
        /// Operating system a game runs on; OTHER covers any not listed.
        /// </summary>
        WINDOWS,
        OSX,
        LINUX,
        OTHER
    }

    /// <summary>
    /// External devices that mouse, hand shank, or keyboard can be used with game.
    /// </summary>
    [Flags]
    public enum ExternalDevices
    {
        /// <summary>
        /// No device specified.
        /// </summary>
        None = 0,
        /// <summary>
        /// Mouse supported.
        /// </summary>
        Mouse = 1,
        /// <summary>
        /// Gamepad supported.
        /// </summary>
        HandShank = 2,
        /// <summary>
        /// Gamepad without trigger buttons supported.
        /// </summary>
        PartialHandShank = 4,
        /// <summary>
        /// Keyboard supported.
        /// </summary>
        Keyboard = 4 + 2,
    }
}
