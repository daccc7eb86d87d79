/*
 * Contract for the game-capture service: it exposes its AllConfig, takes an IGamesService, has an
 * argument-free initialization step, and lists or looks up MediaFileInfo records filtered by game
 * name, optional root path and a MediaType value.
 */
namespace MelraZo.Interfaces.Gamecaster.Interfaces
{
    using System.Collections.Generic;
    using Ixtelin.GameCaster.Common.Configs;
    using MelraZo.Interfaces.Gamecaster.Modes;
    using MelraZo.Interfaces.Games.Interfaces;

    public interface IGameCaster
    {
        AllConfig Config { get; }

        void InitGamesService(IGamesService service);

        void InitGameCatcher();

        IEnumerable<MediaFileInfo> GetMediaFiles(string gameName = "", MediaType type = MediaType.Auto);

        IEnumerable<MediaFileInfo> GetMediaFiles(string rootPath, string gameName, MediaType type = MediaType.Auto);

        MediaFileInfo GetMediaFileInfo(string fullPath);
    }

    public enum MediaType
    {
        ScreentShot,
        Video,
        Root,
        Auto
    }
}
