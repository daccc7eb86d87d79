/*
 * Two extension methods translate between the scanner's game source enum and the service's
 * platform enum, each as a plain switch with a fallback. The eleven named members of each enum map
 * one-to-one in both directions, so a listed value taken through ToPlatform and back through
 * ToSouce returns to itself. Any value either switch does not name collapses to the empty or
 * unknown member.
 */
using MelraZo.Common.Common;
using MelraZo.Interfaces.Games.Models;
using Ixtelin.GameScannerCommon.GameSignature;

namespace MelraZo.Services.Games
{
    internal static class GameServiceUtility
    {
        public static GamePlatforms ToPlatform(this GameSourceEx source)
        {
            switch (source)
            {
                case GameSourceEx.Origin:
                    return GamePlatforms.Origin;
                case GameSourceEx.Steam:
                    return GamePlatforms.Steam;
                case GameSourceEx.Battlenet:
                    return GamePlatforms.BattleNet;
                case GameSourceEx.Uplay:
                    return GamePlatforms.Uplay;
                // Windows pairs with Direct rather than with a same-named member, and the reverse
                // switch maps Direct back to Windows, which keeps the pair symmetric.
                case GameSourceEx.Windows:
                    return GamePlatforms.Direct;
                case GameSourceEx.Utorrent:
                    return GamePlatforms.Utorrent;
                case GameSourceEx.GOG:
                    return GamePlatforms.Goggalaxy;
                case GameSourceEx.EpicGames:
                    return GamePlatforms.EpicGames;
                case GameSourceEx.Empty:
                    return GamePlatforms.Unkown;
                case GameSourceEx.Xbox:
                    return GamePlatforms.Xbox;
                case GameSourceEx.Rockstar:
                    return GamePlatforms.Rockstar;
                // Any source value not named above gets Unkown, the same result as Empty.
                default:
                    return GamePlatforms.Unkown;
            }
        }

        public static GameSourceEx ToSouce(this GamePlatforms platform)
        {
            switch (platform)
            {
                case GamePlatforms.Origin:
                    return GameSourceEx.Origin;
                case GamePlatforms.Steam:
                    return GameSourceEx.Steam;
                case GamePlatforms.BattleNet:
                    return GameSourceEx.Battlenet;
                case GamePlatforms.Uplay:
                    return GameSourceEx.Uplay;
                // Mirror of the Windows-to-Direct pairing in ToPlatform.
                case GamePlatforms.Direct:
                    return GameSourceEx.Windows;
                case GamePlatforms.EpicGames:
                    return GameSourceEx.EpicGames;
                case GamePlatforms.Utorrent:
                    return GameSourceEx.Utorrent;
                case GamePlatforms.Goggalaxy:
                    return GameSourceEx.GOG;
                case GamePlatforms.Unkown:
                    return GameSourceEx.Empty;
                case GamePlatforms.Xbox:
                    return GameSourceEx.Xbox;
                case GamePlatforms.Rockstar:
                    return GameSourceEx.Rockstar;
                // Unnamed platforms become Empty, matching the fallback in ToPlatform.
                default:
                    return GameSourceEx.Empty;
            }
        }
    }
}
