// Stand-in for the game-manager client and the game-manager Windows service behind it
// (Ixtelin.GameManagerClientLib, not shipped). It scans no stores: it keeps the games the user adds
// and their settings in one XML file per user, launches them itself and reports start and stop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Ixtelin.GameScannerCommon;
using Ixtelin.GameScannerCommon.Common;

namespace Ixtelin.GameManagerClientLib
{
    /// <summary>
    /// What the stand-in keeps for one user.
    /// </summary>
    [Serializable]
    public class GameManagerStore
    {
        public List<GameSignature> UserGames { get; set; } = new List<GameSignature>();
        public List<GameSettings> Settings { get; set; } = new List<GameSettings>();
    }

    public class GameManagerClient : IGameManagerClient
    {
        private readonly object syncObj = new object();
        private GameManagerStore store = new GameManagerStore();
        private AppName appName;
        private string userId;
        private string storePath;

        public event EventHandler<GameSignatureEventArgs> GameFoundEvent;
        public event EventHandler GameManagerServiceStartedEvent;
        public event EventHandler<GameManagerServiceStatusEventArgs> GameManagerServiceStatusPollingEvent;
        public event EventHandler GameManagerServiceStoppedEvent;
        public event EventHandler<ScannedGameSignatureListEventArgs> GameScanFinishedEventEx;
        public event EventHandler<GameSignatureWithPathEventArgs> LeagueOfLegendsLauncherStartedEvent;
        public event EventHandler<GameSignatureWithPathEventArgs> LeagueOfLegendsLauncherStoppedEvent;
        public event EventHandler<GameSignatureListEventArgs> LocalGameListXmlUpdatedEvent;
        public event EventHandler<GameSignaturesWithUserIdEventArgs> UserGameListXmlUpdatedEvent;
        public event EventHandler<GameSignatureUpdatedEventArgs> UserGameSignatureUpdatedEvent;
        public event EventHandler<GameSignatureUpdatedEventArgs> LocalGameSignatureUpdatedEvent;
        public event EventHandler<GameInfoDownloadStatusNotificationEventArgs> NotifyExtendedGameInfoDownloadStatusEvent;
        public event EventHandler<GameSignatureEventArgs> GameStartedEvent;
        public event EventHandler<GameSignatureEventArgs> GameStoppedEvent;

        public void ConfigureUniqueUserId(AppName appName, string userId)
        {
            this.appName = appName;
            this.userId = userId;
            string fileName = string.Join("_", (appName + "_" + userId).Split(Path.GetInvalidFileNameChars())) + ".xml";
            this.storePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameManager", fileName);
            lock (this.syncObj)
            {
                this.store = new GameManagerStore();
                if (File.Exists(this.storePath))
                {
                    using (var stream = File.OpenRead(this.storePath))
                    {
                        this.store = (GameManagerStore)new XmlSerializer(typeof(GameManagerStore)).Deserialize(stream);
                    }
                }
            }
        }

        /// <summary>
        /// No store scanner here: the scan ends at once with the list unchanged.
        /// </summary>
        public GameScannerErrorCode StartScan()
        {
            Task.Run(() => this.GameScanFinishedEventEx?.Invoke(this, new ScannedGameSignatureListEventArgs()));
            return GameScannerErrorCode.Success;
        }

        public List<GameSignature> GetLocalGameList()
        {
            return new List<GameSignature>();
        }

        public List<GameSignature> GetUserGameList()
        {
            lock (this.syncObj)
            {
                return new List<GameSignature>(this.store.UserGames);
            }
        }

        public GameScannerErrorCode AddGameToUserGameList(GameSignature gameSignature)
        {
            if (gameSignature == null || string.IsNullOrEmpty(gameSignature.LaunchExe))
            {
                return GameScannerErrorCode.INVALID_PARAMETER;
            }

            lock (this.syncObj)
            {
                if (this.store.UserGames.Any(g => string.Equals(g.LaunchExe, gameSignature.LaunchExe, StringComparison.OrdinalIgnoreCase)))
                {
                    return GameScannerErrorCode.NAME_ALREADY_USED;
                }

                if (gameSignature.EntryGUID == Guid.Empty)
                {
                    gameSignature.EntryGUID = Guid.NewGuid();
                }
                if (string.IsNullOrEmpty(gameSignature.DisplayName))
                {
                    gameSignature.DisplayName = Path.GetFileNameWithoutExtension(gameSignature.LaunchExe);
                }
                if (string.IsNullOrEmpty(gameSignature.DisplayIconPath))
                {
                    gameSignature.DisplayIconPath = gameSignature.LaunchExe;
                }

                var settings = new GameSettings() { EntryGUID = gameSignature.EntryGUID };
                if (gameSignature.OverlayEnabled)
                {
                    settings.ATT_OverlayOnApps.Add(this.appName);
                }

                this.store.UserGames.Add(gameSignature);
                this.store.Settings.Add(settings);
                this.Save();
            }

            this.UserGameListXmlUpdatedEvent?.Invoke(this, new GameSignaturesWithUserIdEventArgs(this.userId));
            return GameScannerErrorCode.Success;
        }

        /// <summary>
        /// Adds an internet shortcut (.url) of a Steam game; its URL= line becomes the launch URL.
        /// </summary>
        public GameScannerErrorCode AddSteamUrlToUserGameList(string steamUrlPath)
        {
            if (string.IsNullOrEmpty(steamUrlPath) || !File.Exists(steamUrlPath))
            {
                return GameScannerErrorCode.INVALID_PARAMETER;
            }

            var gameSignature = new GameSignature()
            {
                LaunchExe = steamUrlPath,
                DefaultFolder = Path.GetDirectoryName(steamUrlPath),
                SourceEx = global::Ixtelin.GameScannerCommon.GameSignature.GameSourceEx.Steam,
                DetectingMethod = GameSignature.DetectMethod.HARD_DRIVERS,
                OverlayEnabled = true,
            };
            foreach (var line in File.ReadAllLines(steamUrlPath))
            {
                if (line.StartsWith("URL=", StringComparison.OrdinalIgnoreCase))
                {
                    gameSignature.LaunchUrl = line.Substring(4).Trim();
                }
                else if (line.StartsWith("IconFile=", StringComparison.OrdinalIgnoreCase))
                {
                    gameSignature.DisplayIconPath = line.Substring(9).Trim();
                }
            }

            return this.AddGameToUserGameList(gameSignature);
        }

        public GameScannerErrorCode RemoveGameInUserGameList(GameSignature gameSignature)
        {
            lock (this.syncObj)
            {
                var entry = this.FindEntry(gameSignature?.EntryGUID ?? Guid.Empty);
                if (entry == null)
                {
                    return GameScannerErrorCode.ENTRY_NOT_FOUND;
                }

                this.store.UserGames.Remove(entry);
                this.store.Settings.RemoveAll(s => s.EntryGUID == entry.EntryGUID);
                this.Save();
            }

            this.UserGameListXmlUpdatedEvent?.Invoke(this, new GameSignaturesWithUserIdEventArgs(this.userId));
            return GameScannerErrorCode.Success;
        }

        public GameSettings GetGameSettings(GameInfo gameInfo)
        {
            lock (this.syncObj)
            {
                return this.FindSettings(gameInfo) ?? new GameSettings() { EntryGUID = gameInfo.GameSignature.EntryGUID };
            }
        }

        public GameScannerErrorCode SetUserLaunchParameters(GameInfo gameInfo, string launchParameters)
        {
            return this.ChangeSettings(gameInfo, s => s.ATT_UserLaunchParams = launchParameters);
        }

        public GameScannerErrorCode SetAlias(GameInfo gameInfo, string alias)
        {
            return this.ChangeSettings(gameInfo, s => s.ATT_DisplayAlias = alias);
        }

        public GameScannerErrorCode SetWorkingDirectory(GameInfo gameInfo, string workingDirectory)
        {
            return this.ChangeSettings(gameInfo, s => s.ATT_WorkingDirectory = workingDirectory);
        }

        public GameScannerErrorCode SetHiddenState(GameInfo gameInfo, bool isHidden)
        {
            return this.ChangeSettings(gameInfo, s => s.ATT_IsHidden = isHidden);
        }

        public GameScannerErrorCode SetFavoriteState(GameInfo gameInfo, bool isFavorite)
        {
            return this.ChangeSettings(gameInfo, s => s.ATT_IsFavorite = isFavorite);
        }

        public GameScannerErrorCode SetOverlayState(GameInfo gameInfo, bool isOn)
        {
            return this.ChangeSettings(gameInfo, s =>
            {
                s.ATT_OverlayOnApps.Remove(this.appName);
                if (isOn)
                {
                    s.ATT_OverlayOnApps.Add(this.appName);
                }
            });
        }

        public GameScannerErrorCode SetGameColor(GameInfo gameInfo, string color)
        {
            return this.ChangeSettings(gameInfo, s => s.ATT_GameColor = color);
        }

        public string GetGameColor(GameInfo gameInfo)
        {
            lock (this.syncObj)
            {
                return this.FindSettings(gameInfo)?.ATT_GameColor;
            }
        }

        /// <summary>
        /// Launches the entry: its launch URL through the shell, else its program with the user's
        /// parameters and working directory. Start and end are reported; the end adds the played
        /// seconds and the last interact time.
        /// </summary>
        public GameScannerErrorCode LaunchGame(Guid entryGuid)
        {
            GameSignature entry;
            GameSettings settings;
            lock (this.syncObj)
            {
                entry = this.FindEntry(entryGuid);
                if (entry == null)
                {
                    return GameScannerErrorCode.ENTRY_NOT_FOUND;
                }
                settings = this.FindSettings(new GameInfo(entry));
            }

            ProcessStartInfo startInfo;
            if (!string.IsNullOrEmpty(entry.LaunchUrl))
            {
                startInfo = new ProcessStartInfo(entry.LaunchUrl) { UseShellExecute = true };
            }
            else
            {
                startInfo = new ProcessStartInfo(entry.LaunchExe, settings?.ATT_UserLaunchParams ?? entry.LaunchParams ?? string.Empty)
                {
                    // Shortcuts (.lnk) and documents open through the shell; programs start directly.
                    UseShellExecute = !string.Equals(Path.GetExtension(entry.LaunchExe), ".exe", StringComparison.OrdinalIgnoreCase),
                    WorkingDirectory = string.IsNullOrEmpty(settings?.ATT_WorkingDirectory) ? entry.DefaultFolder ?? string.Empty : settings.ATT_WorkingDirectory,
                };
            }

            DateTime startTime = DateTime.Now;
            var process = new Process() { StartInfo = startInfo, EnableRaisingEvents = true };
            process.Exited += (s, e) =>
            {
                this.ChangeSettings(new GameInfo(entry), st =>
                {
                    st.ATT_UserTotalPlayedTime += (int)(DateTime.Now - startTime).TotalSeconds;
                    st.ATT_UserLastInteractTime = DateTime.Now;
                });
                this.GameStoppedEvent?.Invoke(this, new GameSignatureEventArgs(entry));
                this.UserGameSignatureUpdatedEvent?.Invoke(this, new GameSignatureUpdatedEventArgs("LastInteractTime", entry));
                process.Dispose();
            };

            // A launch handed to an already running program (a store URL) starts no process to watch.
            process.Start();
            this.GameStartedEvent?.Invoke(this, new GameSignatureEventArgs(entry));

            return GameScannerErrorCode.Success;
        }

        public string GetDefaultColorFromGameSignature(GameSignature gameSignature)
        {
            string path = string.IsNullOrEmpty(gameSignature.DisplayIconPath) ? gameSignature.LaunchExe : gameSignature.DisplayIconPath;
            return string.Equals(Path.GetExtension(path), ".exe", StringComparison.OrdinalIgnoreCase) ? this.GetDefaultColorFromExe(path) : this.GetDefaultColorFromImage(path);
        }

        public string GetDefaultColorFromExe(string exePath)
        {
            try
            {
                using (var icon = Icon.ExtractAssociatedIcon(exePath))
                using (var bitmap = icon.ToBitmap())
                {
                    return AverageColor(bitmap);
                }
            }
            catch
            {
                return null;
            }
        }

        public string GetDefaultColorFromSteamUrl(string urlPath)
        {
            try
            {
                var iconLine = File.ReadAllLines(urlPath).FirstOrDefault(l => l.StartsWith("IconFile=", StringComparison.OrdinalIgnoreCase));
                if (iconLine == null)
                {
                    return null;
                }
                var iconPath = iconLine.Substring(9).Trim();
                return string.Equals(Path.GetExtension(iconPath), ".exe", StringComparison.OrdinalIgnoreCase) ? this.GetDefaultColorFromExe(iconPath) : this.GetDefaultColorFromImage(iconPath);
            }
            catch
            {
                return null;
            }
        }

        public string GetDefaultColorFromImage(string imagePath)
        {
            try
            {
                using (var image = Image.FromFile(imagePath))
                using (var bitmap = new Bitmap(image))
                {
                    return AverageColor(bitmap);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// No catalogue service here: there is no extended information to give.
        /// </summary>
        public Task<ExtendedGameInfo> DownloadExtendedGameInfoAsync(string entryGuid)
        {
            return Task.FromResult<ExtendedGameInfo>(null);
        }

        /// <summary>
        /// Average of the opaque pixels as "#FFRRGGBB"; null when none is opaque.
        /// </summary>
        private static string AverageColor(Bitmap bitmap)
        {
            long r = 0, g = 0, b = 0, count = 0;
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    var pixel = bitmap.GetPixel(x, y);
                    if (pixel.A > 128)
                    {
                        r += pixel.R;
                        g += pixel.G;
                        b += pixel.B;
                        count++;
                    }
                }
            }

            return count == 0 ? null : string.Format("#FF{0:X2}{1:X2}{2:X2}", r / count, g / count, b / count);
        }

        private GameSignature FindEntry(Guid entryGuid)
        {
            return this.store.UserGames.FirstOrDefault(g => g.EntryGUID == entryGuid);
        }

        private GameSettings FindSettings(GameInfo gameInfo)
        {
            if (gameInfo == null || gameInfo.IsNullOrEmptyInfo())
            {
                return null;
            }
            return this.store.Settings.FirstOrDefault(s => s.EntryGUID == gameInfo.GameSignature.EntryGUID);
        }

        private GameScannerErrorCode ChangeSettings(GameInfo gameInfo, Action<GameSettings> change)
        {
            lock (this.syncObj)
            {
                var settings = this.FindSettings(gameInfo);
                if (settings == null)
                {
                    return GameScannerErrorCode.ENTRY_NOT_FOUND;
                }

                change(settings);
                this.Save();
            }

            return GameScannerErrorCode.Success;
        }

        private void Save()
        {
            if (string.IsNullOrEmpty(this.storePath))
            {
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(this.storePath));
            using (var stream = File.Create(this.storePath))
            {
                new XmlSerializer(typeof(GameManagerStore)).Serialize(stream, this.store);
            }
        }
    }
}
