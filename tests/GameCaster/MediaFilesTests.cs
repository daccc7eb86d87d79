/*
 * Builds a temporary capture folder with Screenshots and Videos subfolders per game, then checks
 * what GameCasterService.GetMediaFiles lists. Lookups go either by game name under the configured
 * capture folder or by an explicit folder and game name. xUnit creates a new instance for each
 * test, so each test gets its own folder, which Dispose removes.
 */
using System;
using System.IO;
using System.Linq;
using Ixtelin.GameCaster.Common.Configs;
using MelraZo.Interfaces.Gamecaster.Interfaces;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Services.Gamecaster;
using Xunit;

namespace MelraZo.Tests.Gamecaster
{
    /// <summary>
    /// The media library lists the captures under the capture folder: Screenshots\game and
    /// Videos\game, images and videos by extension.
    /// </summary>
    public class MediaFilesTests : IDisposable
    {
        private readonly string root = GamecasterTestEnvironment.CreateTempDirectory();
        private readonly GameCasterService service;

        public MediaFilesTests()
        {
            var module = GamecasterTestEnvironment.CreateModule();
            // Set before the module watches the config: a change would save it 2 s later into another test's storage.
            var config = AllConfig.CreateDefaultConfig();
            config.CommonConfig.CaptureFileSaveDirectory = root;
            module.Config = config;
            service = new GameCasterService(module);

            // Upper-case JPG, a text file, a png in the video folder and a second game test how
            // files are sorted by extension, folder and game.
            Touch("Screenshots", "Racer", "shot1.png");
            Touch("Screenshots", "Racer", "shot2.JPG");
            Touch("Screenshots", "Racer", "notes.txt");
            Touch("Videos", "Racer", "clip.mp4");
            Touch("Videos", "Racer", "clip.png");
            Touch("Screenshots", "Other", "shot3.png");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private void Touch(string kind, string game, string name)
        {
            var dir = Path.Combine(root, kind, game);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, name), "x");
        }

        [Fact]
        public void GameMediaListsScreenshotsThenVideos()
        {
            // Files that are no media (notes.txt) are not listed.
            var files = service.GetMediaFiles("Racer", MediaType.Auto).ToList();

            // Only the order across kinds is asserted, screenshots before the video, so the two
            // shots are sorted first. clip.png under Videos and notes.txt are left out, which
            // makes the total 3.
            Assert.Equal(new[] { "shot1", "shot2" }, files.Take(2).Select(m => m.Name).OrderBy(m => m).ToArray());
            Assert.Equal("clip", Assert.IsType<VideoFileInfo>(files.Last()).Name);
            Assert.Equal(3, files.Count);
            Assert.All(files, m => Assert.Equal("Racer", m.GameName));
        }

        [Fact]
        public void VideoFolderListsOnlyVideos()
        {
            // With the Videos folder and an empty game name, only clip.mp4 is listed, and clip.png
            // is not.
            var files = service.GetMediaFiles(Path.Combine(root, "Videos"), "", MediaType.Auto).ToList();

            Assert.Equal("clip", Assert.IsType<VideoFileInfo>(Assert.Single(files)).Name);
        }

        [Fact]
        public void GameNameIsMadeAFolderName()
        {
            Touch("Screenshots", "A B", "shot4.png");

            // The game name "A/B" is found in the folder "A B", so the slash is replaced when it
            // becomes a folder name.
            var files = service.GetMediaFiles(root, "A/B", MediaType.Root).ToList();

            Assert.Equal("shot4", Assert.Single(files).Name);
        }

        [Fact]
        public void NoCaptureFolderListsNothing()
        {
            // A null folder gives null, not an empty sequence.
            Assert.Null(service.GetMediaFiles(null, "Racer", MediaType.Root));
        }
    }
}
