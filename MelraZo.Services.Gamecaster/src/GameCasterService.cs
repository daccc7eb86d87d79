/*
 * Exposes the game-capture module's configuration and lists captured screenshots and videos found
 * on disk. The Config property mirrors the module's Config and raises a change notification
 * whenever the module reports a new one. Media lookups pick a folder from the save directory, a
 * game name and a MediaType, then walk that folder lazily. Each visible, non-system, non-temporary
 * file with a known extension becomes a MediaFileInfo or a VideoFileInfo.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.Mvvm;
using MelraZo.Interfaces.Gamecaster.Interfaces;
using System.ComponentModel.Composition;
using MelraZo.Interfaces.Gamecaster.Events;
using MelraZo.Interfaces.Gamecaster.Modes;
using System.IO;
using MelraZo.Common.Events;
using MelraZo.Interfaces.Games.Interfaces;
using Ixtelin.GameCaster.Common.Configs;
using System.Linq;

namespace MelraZo.Services.Gamecaster
{
    [Export(typeof(IGameCaster))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GameCasterService : BindableBase, IGameCaster
    {
        private GamecasterServiceModule _module;

        [ImportingConstructor]
        public GameCasterService(GamecasterServiceModule module)
        {
            _module = module;
            Config = _module.Config;
            // Config is copied once here, and the handler below copies it again each time the
            // module raises a change for Config.
            _module.PropertyChanged += _module_PropertyChanged;
        }

        private void _module_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == ConfigPropertyName)
            {
                Config = _module.Config;
            }
        }

        public const string ConfigPropertyName = "Config";
        private AllConfig _Config;

        public AllConfig Config
        {
            get
            {
                return _Config;
            }

            private set
            {
                // Assigning the same object raises no notification.
                if (_Config == value)
                {
                    return;
                }

                _Config = value;
                OnPropertyChanged(ConfigPropertyName);
            }
        }

        public readonly string[] videoExtension = new string[] { ".mpg", ".mp4", ".flv" };
        public readonly string[] imageExtension = new[] { ".bmp", ".jpg", ".png", ".ico", ".jpeg", ".gif" };

        public void InitGameCatcher()
        {
            _module?.GameCasterService?.InitGameCatcher();
        }

        public IEnumerable<MediaFileInfo> GetMediaFiles(string gameName = null, MediaType type = MediaType.Auto)
        {
            // Uses the inner capture service's config when one exists and falls back to the
            // module's own config otherwise.
            var path = (_module.GameCasterService == null ? _module.Config : _module.GameCasterService.Config).CommonConfig.CaptureFileSaveDirectory;
            return GetMediaFiles(path, gameName, type);
        }

        public IEnumerable<MediaFileInfo> GetMediaFiles(string path, string gameName = null, MediaType type = MediaType.Auto)
        {
            // A null or empty path returns null rather than an empty sequence, so callers must
            // check for null.
            if (string.IsNullOrEmpty(path)) return null;
            var isVideo = false;
            var isImage = false;
            // Cleaned so it can be used as a folder name; null becomes an empty string, which
            // makes GetRoot search the Screenshots and Videos folders themselves.
            gameName = RemoveInvalidChars(gameName) ?? "";
            if (type == MediaType.Video)
            {
                isVideo = true;
            }
            else if (type == MediaType.ScreentShot)
            {
                isImage = true;
            }
            else if (type == MediaType.Root)
            {
                return this.GetRoot(path, gameName);
            }
            else if (type == MediaType.Auto)
            {
                // Auto guesses from the path text, and the video check wins:
                // C:\Captures\Videos\Game lists videos, while a path containing neither word falls
                // through to GetRoot. The match is case-sensitive.
                isVideo = path.Contains("Videos");
                isImage = path.Contains("Screenshots");
            }

            if (isVideo)
            {
                return GetVideos(path);
            }
            else if (isImage)
            {
                return GetScreenShot(path);
            }
            return GetRoot(path, gameName);
        }

        /// <summary>
        /// An iterator, so the existence check and the recursive walk run only when the caller
        /// enumerates, and they run again on each enumeration; only VideoFileInfo results are kept.
        /// </summary>
        private IEnumerable<MediaFileInfo> GetVideos(string path)
        {
            var videoRoot = new DirectoryInfo(path);
            if (!videoRoot.Exists)
                yield break;

            var directories = videoRoot.EnumerateFiles("*", System.IO.SearchOption.AllDirectories);
            foreach (var d in directories)
            {
                var media = GetMediaFileInfo(d);
                if (media is VideoFileInfo)
                {
                    yield return media;
                }
            }
        }

        /// <summary>
        /// Unlike GetVideos this also yields VideoFileInfo for video files found under the path;
        /// files that are no media are skipped.
        /// </summary>
        private IEnumerable<MediaFileInfo> GetScreenShot(string path)
        {
            var screenshotRoot = new DirectoryInfo(path);
            if (!screenshotRoot.Exists)
                yield break;

            var directories = screenshotRoot.EnumerateFiles("*", System.IO.SearchOption.AllDirectories);
            foreach (var d in directories)
            {
                var media = GetMediaFileInfo(d);
                if (media != null)
                {
                    yield return media;
                }
            }
        }

        private IEnumerable<MediaFileInfo> GetRoot(string path, string gameName)
        {
            // With path D:\Cap and game MyGame this searches D:\Cap\Screenshots\MyGame and then
            // D:\Cap\Videos\MyGame, yielding all screenshots before any video.
            var screenshotRootDirPath = System.IO.Path.Combine(path, "Screenshots", gameName);
            var videoRootDirPath = System.IO.Path.Combine(path, "Videos", gameName);
            var sds = GetScreenShot(screenshotRootDirPath);
            foreach (var d in sds)
            {
                yield return d;
            }
            var vds = GetVideos(videoRootDirPath);
            foreach (var v in vds)
            {
                yield return v;
            }
        }

        private static readonly char[] invalidChars = System.IO.Path.GetInvalidFileNameChars();

        /// <summary>
        /// Each invalid file-name character becomes a space, and the empty TrimStart and TrimEnd
        /// arrays trim white space, so "My:Game?" becomes "My Game".
        /// </summary>
        internal static string RemoveInvalidChars(string gameName)
        {
            if (string.IsNullOrEmpty(gameName)) return null;
            if (invalidChars != null)
            {
                foreach (var c in invalidChars)
                {
                    gameName = gameName.Replace(c, ' ');
                }
            }
            gameName = gameName.TrimEnd(new char[] { }).TrimStart(new char[] { });
            return gameName;
        }

        public MediaFileInfo GetMediaFileInfo(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath)) return null;
            var file = new FileInfo(fullPath);
            return GetMediaFileInfo(file);
        }

        private MediaFileInfo GetMediaFileInfo(FileInfo file)
        {
            // Hidden, system and temporary files are skipped even when their extension matches,
            // and a missing file gives null.
            if (file.Exists && (file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden &&
                    (file.Attributes & FileAttributes.System) != FileAttributes.System &&
                    (file.Attributes & FileAttributes.Temporary) != FileAttributes.Temporary)
            {
                // Extensions are lower-cased before matching, so .PNG counts as an image; GameName
                // is taken from the name of the containing folder.
                if (imageExtension.Contains(file.Extension.ToLower()))
                {
                    return new MediaFileInfo()
                    {
                        Name = Path.GetFileNameWithoutExtension(file.FullName),
                        FullPath = file.FullName,
                        CreationTime = file.CreationTime,
                        GameName = file.Directory.Name,
                    };
                }
                else if (videoExtension.Contains(file.Extension.ToLower()))
                {
                    // The thumbnail is expected beside the video with the same base name, so
                    // D:\Cap\Videos\MyGame\clip.mp4 gives D:\Cap\Videos\MyGame\clip.png. The
                    // thumbnail file is not checked for existence.
                    var videoThumbnail = $"{Path.GetDirectoryName(file.FullName)}\\{Path.GetFileNameWithoutExtension(file.FullName)}.png";
                    return new VideoFileInfo()
                    {
                        Name = System.IO.Path.GetFileNameWithoutExtension(file.FullName),
                        FullPath = file.FullName,
                        CreationTime = file.CreationTime,
                        GameName = file.Directory.Name,
                        Thumbnail = videoThumbnail
                    };
                }
            }
            return null;
        }

        public void InitGamesService(IGamesService service)
        {
            // Only stores the service on the module; nothing here reads it back.
            _module.GamesService = service;
        }
    }
}
