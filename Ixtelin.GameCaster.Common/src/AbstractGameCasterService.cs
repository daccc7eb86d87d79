/*
 * Declares the abstract contract for the game-casting service. It exposes events for game focus,
 * the current game, and recording and streaming status changes, plus stopwatches for active
 * streams and recordings, the loaded configuration and a busy status. Subclasses supply every
 * behavior, since this class holds no state or code of its own. Collaborators are passed in
 * through InitInterface, where all but the first four are optional. The remaining members are
 * asynchronous operations for the gamecast service, encoders, webcam and RealSense support, hot
 * keys, streaming-platform login and language.
 */
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.InputInterface;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Common.Stream;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace Ixtelin.GameCaster.Common
{
    public abstract class AbstractGameCasterService
    {
        /// <summary>
        /// The bool argument carries the new focus state.
        /// </summary>
        public abstract event EventHandler<bool> GameFocusChanged;
        public abstract event EventHandler<string> GameChanged;
        /// <summary>
        /// Carries the new recording status; the other status event does the same for streaming.
        /// </summary>
        public abstract event EventHandler<Capture.RecordingStatus> RecordingStatusChanged;
        public abstract event EventHandler<StreamingStatus> StreamingStatusChanged;

        /// <summary>
        /// Callers read elapsed streaming time from this stopwatch; the subclass decides when it
        /// runs.
        /// </summary>
        public abstract Stopwatch StreamingStopwatch { get; }
        public abstract Stopwatch RecordingStopwatch { get; }
        public abstract AllConfig Config { get; }
        /// <summary>
        /// ServiceStatus raises PropertyChanged for IsBusy, so views can bind to it.
        /// </summary>
        public abstract ServiceStatus Status { get; }

        /// <summary>
        /// 輸入介面，
        /// </summary>
        /// <param name="iconfigManager">讀取參數介面</param>
        /// <param name="activationInfoService">PRO功能啟用資訊</param>
        /// <param name="systemManager">系統相關</param>
        /// <param name="streamAuthorizations">直播認證可覆寫</param>
        /// <param name="logger">塞log</param>
        /// <param name="shareService">分享(Youtube)</param>
        /// <param name="gameCasterDetectModule">偵測有無遊戲專家模組</param>
        /// 
        public abstract void InitInterface(IConfigManager iconfigManager,
            IActivationInfoService activationInfoService,
            ISystemManager systemManager,
            IGamesManagerService gamesManagerService,
            StreamAuthorization[] streamAuthorizations = null,
            IGamecasterLogger logger = null,
            IShareService shareService = null,
            IGameCasterDetectModule gameCasterDetectModule = null,
            ILanguage ilanguage = null);

        public abstract Task InitModule();


        /// <summary>
        /// Launch LibGameCaster service from GameCaster Agent.
        /// </summary>
        /// <returns></returns>
        public abstract Task<bool> EnableGamecastAsync(bool isEnable);

        public abstract Task<List<Encoder>> GetEncoderListAsync();

        public abstract Task OpenConsoleViewer(string inputType);

        /// <summary>
        /// Takes a native window handle and completes with the webcam's size data.
        /// </summary>
        public abstract Task<DeviceSizeData> OpenWebcamOutGame(IntPtr handle);

        public abstract Task CloseWebcam();

        public abstract Task RestoreHotKey();

        public abstract Task Cleanup();

        /// <summary>
        /// Login streaming platform by OAuth
        /// </summary>
        /// <param name="plaform"></param>
        /// <returns></returns>
        public abstract Task LoginStreamingPlatformAsync(StreamingPlatform plaform);

        /// <summary>
        /// 刪除現在登入的直播帳號
        /// </summary>
        /// <returns></returns>
        public abstract Task DeleteCurrentStreamingAccountAsync();

        public abstract Task InitGameCatcher();

        public abstract Task StopStream();

        public abstract Task StopRecord();

        public abstract Task<bool> CheckWebcamRealSenseAvailable();

        public abstract Task InstallRealsenseRunTime();
 
        public abstract Task NavigateRealsenseQAWeb();

        public abstract Task<bool> CheckRealsenseRuntimeInstalled();

        public abstract Task SetLanguageTypeAsync(LanguageType type);
    }
}
