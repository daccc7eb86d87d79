using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Services.Games.ProcessMonitorModel;
using Ixtelin.Common.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace MelraZo.Services.Games
{
    /// <summary>
    /// Watches the processes of the library's games through ProcessMonitor.dll and their frame rate
    /// through PMManager.dll. A game runs while any of its processes runs; its FPS readings of that
    /// run make one session, saved per game when the game ends.
    /// </summary>
    public class GameMonitorService
    {
        private const string FpsDataFolder = "FPSDatas";

        private readonly object syncObj = new object();

        // The native side keeps these delegates, so they are held here for the service's life.
        private Booster.NativeDllCrashedCallback nativeDllCrashedCallback;
        private Booster.ProcessStateChangedCallback processStateChangedCallback;
        private PFPSCallback fpsCallback;

        private bool isInitialized;

        private List<Game> monitorGames = new List<Game>();

        // pid -> game of a running process.
        private Dictionary<string, Game> runningProcesses = new Dictionary<string, Game>();

        // pid -> path of a running process.
        private Dictionary<string, string> runningProcessPaths = new Dictionary<string, string>();

        // guid -> readings of the current run.
        private Dictionary<string, List<FPSRecord>> sessions = new Dictionary<string, List<FPSRecord>>();

        // guid -> start of the latest run.
        private Dictionary<string, DateTime> sessionStartTimes = new Dictionary<string, DateTime>();

        // guid -> readings of the latest finished run.
        private Dictionary<string, List<FPSRecord>> lastSessions = new Dictionary<string, List<FPSRecord>>();

        /// <summary>
        /// Raised with the process id when a game's first process starts.
        /// </summary>
        public event EventHandler<string> OnGameStarted;

        /// <summary>
        /// Raised with the game's GUID when its last process ends; the run's readings are saved by then.
        /// </summary>
        public event EventHandler<string> OnGameEnded;

        /// <summary>
        /// Raised with the game's GUID after the run's summary is published.
        /// </summary>
        public event EventHandler<string> OnGameDataSavedEnded;

        /// <summary>
        /// Paths of the running game processes.
        /// </summary>
        public List<string> CurrentRunningGamePathLst
        {
            get
            {
                lock (this.syncObj)
                {
                    return this.runningProcessPaths.Values.ToList();
                }
            }
        }

        public bool Init()
        {
            try
            {
                this.nativeDllCrashedCallback = this.NativeDllCrashed;
                this.processStateChangedCallback = this.ProcessStateChanged;
                this.fpsCallback = this.FpsCallback;

                if (FPSLibrary.InitModule(true) != (int)NativeOperateResult.Success
                    || FPSLibrary.SetFPSCallbackFuncEx(this.fpsCallback) != (int)NativeOperateResult.Success
                    || ProcessMonitorLibrary.InitModule(this.nativeDllCrashedCallback) != (int)NativeOperateResult.Success
                    || ProcessMonitorLibrary.Start(this.processStateChangedCallback) != (int)NativeOperateResult.Success)
                {
                    LogService.Error("GameMonitorService init failed: native module returned an error");
                    return false;
                }

                this.isInitialized = true;
                return true;
            }
            catch (Exception ex)
            {
                LogService.Error("GameMonitorService init failed: " + ex.Message + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Sets the games to watch and hands their folders and programs to the FPS module.
        /// </summary>
        public void SetMonitorGames(List<Game> games)
        {
            lock (this.syncObj)
            {
                this.monitorGames = games ?? new List<Game>();
            }

            if (!this.isInitialized)
            {
                return;
            }

            try
            {
                var folders = this.monitorGames.Where(g => !string.IsNullOrEmpty(g.MonitorWorkPath)).Select(g => g.MonitorWorkPath).Distinct().ToList();
                var programs = this.monitorGames.SelectMany(g => (g.MonitorEXEStr ?? new string[0]).Concat(new[] { g.LaunchPath }))
                    .Where(p => !string.IsNullOrEmpty(p) && p.EndsWith(".exe", StringComparison.OrdinalIgnoreCase)).Distinct().ToList();

                string folderFilter = string.Join("|", folders);
                string programFilter = string.Join("|", programs);
                FPSLibrary.SetPathFilterEx(folderFilter, (uint)folderFilter.Length);
                FPSLibrary.SetFullPathFilterEx(programFilter, (uint)programFilter.Length);
                foreach (var game in this.monitorGames.Where(g => !string.IsNullOrEmpty(g.MonitorWorkPath)))
                {
                    FPSLibrary.AddGameNameEx(game.Name, game.MonitorWorkPath);
                }
            }
            catch (Exception ex)
            {
                LogService.Error("SetMonitorGames failed: " + ex.Message + ex.StackTrace);
            }
        }

        public Game GetCuurentRunningGameByPid(string pid)
        {
            lock (this.syncObj)
            {
                Game game;
                return pid != null && this.runningProcesses.TryGetValue(pid, out game) ? game : null;
            }
        }

        public List<Game> GetCurrentRunningGames()
        {
            lock (this.syncObj)
            {
                return this.runningProcesses.Values.Distinct().ToList();
            }
        }

        /// <summary>
        /// Readings of the game's latest finished run, oldest first.
        /// </summary>
        public List<FPSRecord> GetFPSDatas(string guid)
        {
            return new List<FPSRecord>(this.GetLastSession(guid));
        }

        /// <summary>
        /// Highest FPS of the game's latest finished run, -1 when there is none.
        /// </summary>
        public int GetMaxFps(string guid)
        {
            var records = this.GetLastSession(guid);
            return records.Count > 0 ? records.Max(r => r.Fps) : -1;
        }

        /// <summary>
        /// Start of the game's latest run.
        /// </summary>
        public DateTime GetLastPlayedTime(string guid)
        {
            lock (this.syncObj)
            {
                DateTime start;
                if (this.sessionStartTimes.TryGetValue(guid, out start))
                {
                    return start;
                }
            }

            var records = this.GetLastSession(guid);
            return records.Count > 0 ? records[0].DateTime : DateTime.MinValue;
        }

        public void Dispose()
        {
            if (!this.isInitialized)
            {
                return;
            }

            try
            {
                ProcessMonitorLibrary.Stop();
                this.isInitialized = false;
            }
            catch (Exception ex)
            {
                LogService.Error("GameMonitorService stop failed: " + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// A process of a watched game started: the first one starts the game's run.
        /// </summary>
        internal void ProcessStarted(string pid, string path)
        {
            Game game;
            lock (this.syncObj)
            {
                if (string.IsNullOrEmpty(pid) || this.runningProcesses.ContainsKey(pid))
                {
                    return;
                }

                game = this.FindGameByPath(path);
                if (game == null)
                {
                    return;
                }

                var guid = game.ID.GameGUID.ToString();
                bool isFirstProcess = !this.runningProcesses.Values.Any(g => g.ID.GameGUID == game.ID.GameGUID);
                this.runningProcesses[pid] = game;
                this.runningProcessPaths[pid] = path;
                if (!isFirstProcess)
                {
                    return;
                }

                this.sessions[guid] = new List<FPSRecord>();
                this.sessionStartTimes[guid] = DateTime.Now;
            }

            LogService.Info($"Game process started: {game.Name}, pid: {pid}");
            this.OnGameStarted?.Invoke(this, pid);
        }

        /// <summary>
        /// A process ended: when it was the game's last one, the run is saved and summed up.
        /// </summary>
        internal void ProcessEnded(string pid)
        {
            Game game;
            List<FPSRecord> records;
            lock (this.syncObj)
            {
                if (string.IsNullOrEmpty(pid) || !this.runningProcesses.TryGetValue(pid, out game))
                {
                    return;
                }

                this.runningProcesses.Remove(pid);
                this.runningProcessPaths.Remove(pid);
                if (this.runningProcesses.Values.Any(g => g.ID.GameGUID == game.ID.GameGUID))
                {
                    return;
                }

                var guid = game.ID.GameGUID.ToString();
                if (!this.sessions.TryGetValue(guid, out records))
                {
                    records = new List<FPSRecord>();
                }
                this.sessions.Remove(guid);
                this.lastSessions[guid] = records;
            }

            var gameGuid = game.ID.GameGUID.ToString();
            this.SaveSession(gameGuid, records);

            LogService.Info($"Game process ended: {game.Name}, pid: {pid}");
            this.OnGameEnded?.Invoke(this, gameGuid);

            if (records.Count > 0)
            {
                var fpsRecordData = new FpsRecordData()
                {
                    GameName = game.Name,
                    GameEntryID = gameGuid,
                    MaxFPS = records.Max(r => r.Fps),
                    MinFPS = records.Min(r => r.Fps),
                    AvgFPS = records.Average(r => r.Fps),
                    EndTime = DateTime.Now,
                    Duration = (records[records.Count - 1].DateTime - records[0].DateTime).TotalSeconds,
                };
                EventService.GetEvent<FPSRecordFinishedEvent>()?.Publish(fpsRecordData);
            }

            this.OnGameDataSavedEnded?.Invoke(this, gameGuid);
        }

        /// <summary>
        /// One FPS reading of a process: kept in its game's run.
        /// </summary>
        internal void FpsReceived(string pid, int fps, int width, int height)
        {
            lock (this.syncObj)
            {
                Game game;
                List<FPSRecord> records;
                if (pid == null || !this.runningProcesses.TryGetValue(pid, out game)
                    || !this.sessions.TryGetValue(game.ID.GameGUID.ToString(), out records))
                {
                    return;
                }

                records.Add(new FPSRecord() { DateTime = DateTime.Now, Fps = fps, ResolutionWidth = width, ResolutionHeight = height });
            }

            EventService.GetEvent<FpsChangedEvent>()?.Publish(fps);
        }

        /// <summary>
        /// The game whose programs or folder hold the path: a program listed for it, its launch
        /// path, or a path containing its monitor folder.
        /// </summary>
        private Game FindGameByPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            return this.monitorGames.FirstOrDefault(g => g.MonitorEXEStr != null && g.MonitorEXEStr.Any(e => string.Equals(e, path, StringComparison.OrdinalIgnoreCase)))
                ?? this.monitorGames.FirstOrDefault(g => string.Equals(g.LaunchPath, path, StringComparison.OrdinalIgnoreCase))
                ?? this.monitorGames.FirstOrDefault(g => !string.IsNullOrEmpty(g.MonitorWorkPath) && path.IndexOf(g.MonitorWorkPath, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private List<FPSRecord> GetLastSession(string guid)
        {
            lock (this.syncObj)
            {
                List<FPSRecord> records;
                if (this.lastSessions.TryGetValue(guid, out records))
                {
                    return records;
                }
            }

            string content;
            List<FPSRecord> saved = null;
            try
            {
                if (StorageService.TryGetFile(StorageFolders.UserData, Path.Combine(FpsDataFolder, guid + ".xml"), out content) && !string.IsNullOrEmpty(content))
                {
                    saved = SystemFileHelper.Deserialize<List<FPSRecord>>(content);
                }
            }
            catch (Exception ex)
            {
                LogService.Error("Load fps records failed: " + ex.Message + ex.StackTrace);
            }

            saved = saved ?? new List<FPSRecord>();
            lock (this.syncObj)
            {
                this.lastSessions[guid] = saved;
            }
            return saved;
        }

        private void SaveSession(string guid, List<FPSRecord> records)
        {
            try
            {
                StorageService.SaveFile(StorageFolders.UserData, Path.Combine(FpsDataFolder, guid + ".xml"), SystemFileHelper.Serialize(records), true);
            }
            catch (Exception ex)
            {
                LogService.Error("Save fps records failed: " + ex.Message + ex.StackTrace);
            }
        }

        private void NativeDllCrashed(string minidumpFilePath)
        {
            LogService.Error("ProcessMonitor native dll crashed: " + minidumpFilePath);
            EventService.GetEvent<ProcessMonitorNativeDllCrashedEvent>()?.Publish(minidumpFilePath);
        }

        /// <summary>
        /// ProcessMonitor.dll reports a process as a MonitorProcess element: Startup 1 when it
        /// started, 0 when it ended.
        /// </summary>
        private void ProcessStateChanged(string xmlString)
        {
            try
            {
                var process = SystemFileHelper.Deserialize<MonitorProcess>(xmlString);
                if (process == null)
                {
                    return;
                }

                if (process.Startup != 0)
                {
                    this.ProcessStarted(process.Pid, process.Path);
                }
                else
                {
                    this.ProcessEnded(process.Pid);
                }
            }
            catch (Exception ex)
            {
                LogService.Error("Process state changed handling failed: " + ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// PMManager.dll: FPS_TO_CORTEX carries the frame rate in key and the resolution in
        /// width/height, PID_AND_PATH a hooked process with its path in picPath, GAME_DETACH a
        /// process the module left.
        /// </summary>
        private void FpsCallback(IntPtr pipeData)
        {
            try
            {
                var data = (AppletPipeData)Marshal.PtrToStructure(pipeData, typeof(AppletPipeData));
                string pid = data.pId.ToString();
                switch ((eFPSEvent)data.protocol)
                {
                    case eFPSEvent.FPS_TO_CORTEX:
                        this.FpsReceived(pid, (int)data.key, data.width, data.height);
                        break;
                    case eFPSEvent.PID_AND_PATH:
                        this.ProcessStarted(pid, data.picPath);
                        break;
                    case eFPSEvent.GAME_DETACH:
                        this.ProcessEnded(pid);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogService.Error("FPS callback handling failed: " + ex.Message + ex.StackTrace);
            }
        }
    }
}
