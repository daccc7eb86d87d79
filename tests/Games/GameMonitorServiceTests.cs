/*
 * Feeds GameMonitorService process starts, process ends and FPS readings for one watched game. It
 * then checks the stored run, the max FPS, the last-played time and the started and ended events.
 * Storage goes to a fresh app folder under a test user for each test instance, deleted in Dispose.
 * A second GameMonitorService built in a test reads back what the first one saved there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixtelin.Common.Storage;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Services.Games;
using Xunit;

namespace MelraZo.Tests.Games
{
    /// <summary>
    /// The FPS data behind the dashboard chart and the post-game notice: one run per game, from its
    /// first process start to its last process end, read back oldest first.
    /// </summary>
    [Collection("StorageService")]
    public class GameMonitorServiceTests : IDisposable
    {
        private readonly Game game;
        private readonly string guid;
        private readonly GameMonitorService monitor = new GameMonitorService();

        public GameMonitorServiceTests()
        {
            Start.StartTestLogger.EnsureInitialized();
            Start.TestEventAggregator.EnsureInitialized();
            // A unique app name keeps each test's saved runs apart, and the StorageService
            // collection stops other storage tests from changing the name meanwhile.
            StorageService.SetAppName("Ixtelin", "MelraZoTest_Games_" + Guid.NewGuid().ToString("N"));
            StorageService.SetUserAccount("gamer");

            // The tests below show that processes anywhere under MonitorWorkPath count as this
            // game.
            game = new Game { Name = "Racer", LaunchPath = @"C:\Games\Racer\racer.exe", MonitorWorkPath = @"C:\Games\Racer\" };
            game.ID.GameGUID = Guid.NewGuid();
            guid = game.ID.GameGUID.ToString();
            monitor.SetMonitorGames(new List<Game> { game });
        }

        public void Dispose()
        {
            try
            {
                // Removes the whole ApplicationData folder of this test's app name, with the runs
                // saved there.
                Directory.Delete(StorageService.GetFolderPath(StorageFolders.ApplicationData), true);
            }
            catch (Exception)
            {
            }
        }

        [Fact]
        public void FinishedRunGivesItsReadingsOldestFirstWithMaxAndStart()
        {
            // Taken before the start, so the last-played time can be bounded below by it and above
            // by the first reading.
            DateTime before = DateTime.Now;
            monitor.ProcessStarted("10", game.LaunchPath);
            monitor.FpsReceived("10", 60, 1920, 1080);
            monitor.FpsReceived("10", 144, 1920, 1080);
            monitor.FpsReceived("10", 90, 1920, 1080);
            monitor.ProcessEnded("10");

            var records = monitor.GetFPSDatas(guid);
            Assert.Equal(new[] { 60, 144, 90 }, records.ConvertAll(r => r.Fps));
            Assert.True(records[0].DateTime <= records[2].DateTime);
            // The max covers the whole run: of 60, 144 and 90 it is 144.
            Assert.Equal(144, monitor.GetMaxFps(guid));
            Assert.InRange(monitor.GetLastPlayedTime(guid), before, records[0].DateTime);
            Assert.Empty(monitor.GetCurrentRunningGames());
        }

        [Fact]
        public void GameEndsOnlyWhenItsLastProcessEnds()
        {
            var started = new List<string>();
            var ended = new List<string>();
            monitor.OnGameStarted += (s, pid) => started.Add(pid);
            monitor.OnGameEnded += (s, g) => ended.Add(g);

            monitor.ProcessStarted("1", game.LaunchPath);
            // A second process under the game folder joins the running game instead of starting it
            // again, so OnGameStarted fires once, with pid 1.
            monitor.ProcessStarted("2", @"C:\Games\Racer\bin\helper.exe");
            monitor.ProcessEnded("1");
            Assert.Empty(ended);
            Assert.Same(game, monitor.GetCuurentRunningGameByPid("2"));
            // One game is still running after pid 1 ends, because pid 2 belongs to it.
            Assert.Single(monitor.CurrentRunningGamePathLst);

            monitor.ProcessEnded("2");
            Assert.Equal(new[] { "1" }, started);
            // OnGameEnded carries the game's GUID string, not a pid.
            Assert.Equal(new[] { guid }, ended);
        }

        [Theory]
        [InlineData(@"C:\Games\Racer\racer.exe", true)]
        [InlineData(@"c:\games\racer\sub\crash.exe", true)]
        [InlineData(@"C:\Games\Other\other.exe", false)]
        public void OnlyProcessesOfWatchedGamesStartAGame(string path, bool isGame)
        {
            // Matching ignores case and includes subfolders of the game folder. A path outside the
            // folder starts nothing.
            monitor.ProcessStarted("7", path);
            Assert.Equal(isGame, monitor.GetCuurentRunningGameByPid("7") != null);
        }

        [Fact]
        public void ReadingsOfProcessesOfNoGameAreDropped()
        {
            // Pid 99 belongs to no started game, so its reading is discarded.
            monitor.FpsReceived("99", 60, 0, 0);
            monitor.ProcessStarted("3", game.LaunchPath);
            monitor.ProcessEnded("3");

            Assert.Empty(monitor.GetFPSDatas(guid));
            // -1 is what GetMaxFps gives when no readings are stored.
            Assert.Equal(-1, monitor.GetMaxFps(guid));
        }

        [Fact]
        public void RunWithNoReadingsReplacesThePreviousRun()
        {
            monitor.ProcessStarted("6", game.LaunchPath);
            monitor.FpsReceived("6", 120, 1920, 1080);
            monitor.ProcessEnded("6");
            monitor.ProcessStarted("8", game.LaunchPath);
            // The empty second run still replaces the first, both in memory and in storage, as the
            // fresh instance below shows.
            monitor.ProcessEnded("8");

            Assert.Empty(monitor.GetFPSDatas(guid));
            Assert.Equal(-1, monitor.GetMaxFps(guid));
            Assert.Empty(new GameMonitorService().GetFPSDatas(guid));
        }

        [Fact]
        public void SavedRunIsReadBackAfterRestart()
        {
            monitor.ProcessStarted("5", game.LaunchPath);
            monitor.FpsReceived("5", 30, 1280, 720);
            monitor.FpsReceived("5", 45, 1280, 720);
            monitor.ProcessEnded("5");

            // A new instance with the same app name reads the run from storage, keeping reading
            // order and resolution.
            var restarted = new GameMonitorService();
            var records = restarted.GetFPSDatas(guid);
            Assert.Equal(new[] { 30, 45 }, records.ConvertAll(r => r.Fps));
            Assert.Equal(1280, records[1].ResolutionWidth);
            Assert.Equal(45, restarted.GetMaxFps(guid));
        }
    }
}
