using System;
using System.Linq;
using Ixtelin.GameScannerCommon.GameSignature;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Services.Games;
using Xunit;

namespace MelraZo.Tests.Games
{
    /// <summary>
    /// The game manager's sources and the library's platforms: each source keeps its own platform
    /// and comes back unchanged, so a game's platform survives the trip through the game service.
    /// </summary>
    public class GameServiceUtilityTests
    {
        [Fact]
        public void EveryScannerSourceRoundTripsThroughItsOwnPlatform()
        {
            var sources = Enum.GetValues(typeof(GameSourceEx)).Cast<GameSourceEx>().Where(s => s != GameSourceEx.Manual).ToList();
            var platforms = sources.Select(s => s.ToPlatform()).ToList();

            Assert.Equal(sources.Count, platforms.Distinct().Count());
            Assert.Equal(sources, platforms.Select(p => p.ToSouce()).ToList());
        }

        [Fact]
        public void SourceWithoutOwnPlatformBecomesUnknownAndComesBackEmpty()
        {
            Assert.Equal(GamePlatforms.Unkown, GameSourceEx.Manual.ToPlatform());
            Assert.Equal(GameSourceEx.Empty, GamePlatforms.Nexon.ToSouce());
        }
    }
}
