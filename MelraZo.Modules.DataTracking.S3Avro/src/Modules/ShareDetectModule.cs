/*
 * Collects in memory the events of capturing screenshots and video and of sharing, plus the user's
 * screenshot and video settings, and later writes them to Avro files in the module's directory.
 * Each public event method builds one record stamped with a UTC time and appends it to one of five
 * lists. SerializeAvroDataToFileAync hands each non-empty list to the shared service to write to
 * its own file, and Clear empties all five. Nothing is written when an event is added, so records
 * accumulate until serialization and stay in the lists until Clear is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using MelraZo.Modules.DataTracking.S3Avro.Interfaces;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Modules
{
    /// <summary>
    ///     分享统计
    /// </summary>
    internal class ShareDetectModule : BaseDetectModule, IShareDetectModule
    {
        /// <summary>
        /// One file name per record list. All five files go in the same Directory from the base
        /// class, so each kind of record lands in its own file.
        /// </summary>
        private const string CaptureScreenshotAvroFileName = "CaptureScreenshot.avro";
        private const string CaptureVideoAvroFileName = "CaptureVideo.avro";
        private const string SharingAvroFileName = "Sharing.avro";
        private const string ScreenshotSettingAvroFileName = "ScreenshotSetting.avro";
        private const string VideoSettingAvroFileName = "VideoSetting.avro";

        /// <summary>
        /// Appended to by the event methods and emptied only by Clear; serialization reads the
        /// lists without removing anything.
        /// </summary>
        private IList<CaptureScreenshot> _captureScreenshots = new List<CaptureScreenshot>();
        private IList<CaptureVideo> _captureVideos = new List<CaptureVideo>();
        private IList<Sharing> _sharings = new List<Sharing>();
        private IList<ScreenshotSetting> _screenshotSettings = new List<ScreenshotSetting>();
        private IList<VideoSetting> _videoSettings = new List<VideoSetting>();

        /// <summary>
        ///     序列化数据到本地磁盘
        /// </summary>
        public override Task SerializeAvroDataToFileAync()
        {
            // Paths are built even for lists that turn out empty, but a path is only used when a
            // write is started for it.
            var csPath = Path.Combine(Directory, ShareDetectModule.CaptureScreenshotAvroFileName);
            var cvPath = Path.Combine(Directory, ShareDetectModule.CaptureVideoAvroFileName);
            var shPath = Path.Combine(Directory, ShareDetectModule.SharingAvroFileName);
            var ssPath = Path.Combine(Directory, ShareDetectModule.ScreenshotSettingAvroFileName);
            var vsPath = Path.Combine(Directory, ShareDetectModule.VideoSettingAvroFileName);

            var tasks = new List<Task>();
            // A list with no records starts no write, so no file is produced for that category in
            // this round. For example, with only two sharings recorded, just Sharing.avro is
            // written.
            if (this._captureScreenshots.Count > 0)
            {
                // Every file gets the same S3AvroService.Metas alongside its records.
                tasks.Add(this.dcsService.SerializeAvroDataToFileAync(this._captureScreenshots, S3AvroService.Metas,
                    csPath));
            }

            if (this._captureVideos.Count > 0)
            {
                tasks.Add(this.dcsService.SerializeAvroDataToFileAync(this._captureVideos, S3AvroService.Metas, cvPath));
            }

            if (this._sharings.Count > 0)
            {
                tasks.Add(this.dcsService.SerializeAvroDataToFileAync(this._sharings, S3AvroService.Metas, shPath));
            }

            if (this._screenshotSettings.Count > 0)
            {
                tasks.Add(this.dcsService.SerializeAvroDataToFileAync(this._screenshotSettings, S3AvroService.Metas,
                    ssPath));
            }

            if (this._videoSettings.Count > 0)
            {
                tasks.Add(this.dcsService.SerializeAvroDataToFileAync(this._videoSettings, S3AvroService.Metas, vsPath));
            }

            // Task.WhenAll completes when every started write does and carries the exceptions of
            // any that fail. One failing file therefore does not stop the others from running.
            if (tasks.Count > 0)
            {
                return Task.WhenAll(tasks);
            }

            // With nothing recorded, an already completed task is returned, so callers can await
            // both outcomes the same way.
            return Task.FromResult<object>(null);
        }

        /// <summary> 清空数据列表 </summary>
        public override void Clear()
        {
            // Clears in place, so the same list instances stay in use for later events.
            this._captureScreenshots.Clear();
            this._captureVideos.Clear();
            this._sharings.Clear();
            this._screenshotSettings.Clear();
            this._videoSettings.Clear();
        }

        /// <summary> 截图 </summary>
        /// <param name="gameName">游戏名</param>
        /// <param name="gameEntryID">游戏entity Id</param>
        public void CaptureScreenshot(string gameName, string gameEntryID)
        {
            // Null names and ids become empty strings, so the record never holds null for them.
            // The time is taken at the call rather than passed in.
            var model = new CaptureScreenshot
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                GameName = gameName ?? string.Empty,
                GameEntryID = gameEntryID ?? string.Empty
            };
            this._captureScreenshots.Add(model);
        }

        /// <summary> 录制视频 </summary>
        /// <param name="gameName">游戏名，未录到时为 null</param>
        /// <param name="gameEntryID">游戏entity Id，未录到时为 null</param>
        /// <param name="startTimeUTC">视频录制起始时间，UTC 时间</param>
        /// <param name="endTimeUTC">视频录制结束时间，UTC 时间</param>
        public void CaptureVideo(string gameName, string gameEntryID, DateTime startTimeUTC, DateTime endTimeUTC)
        {
            // Unlike the other events, the times come from the caller and are formatted as given,
            // so they are expected to be UTC already. No time of the call itself is stored.
            var model = new CaptureVideo
            {
                StartTime = S3AvroFormater.FormatDate(startTimeUTC),
                EndTime = S3AvroFormater.FormatDate(endTimeUTC),
                GameName = gameName ?? string.Empty,
                GameEntryID = gameEntryID ?? string.Empty
            };
            this._captureVideos.Add(model);
        }

        /// <summary> 分享 </summary>
        public void Sharing(SharingContentTypes contentType, SharingSocialNetworks socialNetwork, string gameName,
            string gameEntryID)
        {
            // Content type and network are stored as passed; only the game name and id are
            // replaced by empty strings when null.
            var model = new Sharing
            {
                Timestamp = S3AvroFormater.GetUtcNow(),
                ContentType = contentType,
                SocialNetwork = socialNetwork,
                GameName = gameName ?? string.Empty,
                GameEntryID = gameEntryID ?? string.Empty
            };
            this._sharings.Add(model);
        }

        /// <summary> 初始化截图功能设置 </summary>
        /// <param name="isEnabled">是否开启</param>
        /// <param name="shortcut">快捷键</param>
        /// <param name="saveDirectory">自定义保存目录</param>
        /// <param name="fileType">截图文件类型</param>
        public void InitScreenshotSetting(bool isEnabled, string shortcut, string saveDirectory,
            ScreenshotFileTypes fileType)
        {
            // The raw shortcut goes through the base class's GetHotkeyString, with an empty string
            // used if that returns null. Marking the record Init is the only difference from the
            // record ChangeScreenshotSetting builds.
            var model = new ScreenshotSetting
            {
                EnableScreenshot = isEnabled,
                Shortcut = base.GetHotkeyString(shortcut) ?? string.Empty,
                SaveDirectory = saveDirectory ?? string.Empty,
                FileType = fileType,
                ActionType = ScreenshotSettingActionTypes.Init,
                Timestamp = S3AvroFormater.GetUtcNow()
            };
            this._screenshotSettings.Add(model);
        }

        /// <summary>
        ///     修改截图设置
        /// </summary>
        /// <param name="isEnabled">启用</param>
        /// <param name="shortcut">快捷键</param>
        /// <param name="saveDirectory">保存路径</param>
        /// <param name="fileType">文件类型</param>
        public void ChangeScreenshotSetting(bool isEnabled, string shortcut,string saveDirectory,
            ScreenshotFileTypes fileType)
        {
            // Builds the same record as InitScreenshotSetting but marked Changed. Each call
            // appends, so several changes yield several records in call order.
            var model = new ScreenshotSetting
            {
                EnableScreenshot = isEnabled,
                Shortcut = base.GetHotkeyString(shortcut) ?? string.Empty,
                SaveDirectory = saveDirectory ?? string.Empty,
                FileType = fileType,
                ActionType = ScreenshotSettingActionTypes.Changed,
                Timestamp = S3AvroFormater.GetUtcNow()
            };
            this._screenshotSettings.Add(model);
        }

        /// <summary>
        ///     初始化录像设置
        /// </summary>
        /// <param name="isEnabled">启用</param>
        /// <param name="shortcut">快捷键</param>
        /// <param name="saveDirectory">保存路径</param>
        /// <param name="aspectRatio">分辨率</param>
        /// <param name="quality">画面质量</param>
        /// <param name="audioDevice">音频设置</param>
        public void InitVideoSetting(bool isEnabled, string shortcut,string saveDirectory, string aspectRatio,
            string quality, string audioDevice)
        {
            // Shortcut, directory and audio device fall back to empty strings when null, while
            // aspect ratio and quality are stored exactly as passed.
            var model = new VideoSetting
            {
                EnableVideoCapture = isEnabled,
                Shortcut = base.GetHotkeyString(shortcut) ?? string.Empty,
                SaveDirectory = saveDirectory ?? string.Empty,
                AspectRatio = aspectRatio,
                Quality = quality,
                AudioDevice = audioDevice ?? string.Empty,
                ActionType = VideoSettingActionTypes.Init,
                Timestamp = S3AvroFormater.GetUtcNow()
            };
            this._videoSettings.Add(model);
        }

        /// <summary>
        ///     修改录像设置
        /// </summary>
        /// <param name="isEnabled">启用</param>
        /// <param name="shortcut">快捷键</param>
        /// <param name="saveDirectory">保存路径</param>
        /// <param name="aspectRatio">分辨率</param>
        /// <param name="quality">画面质量</param>
        /// <param name="audioDevice">音频设置</param>
        public void ChangeVideoSetting(bool isEnabled, string shortcut,string saveDirectory, string aspectRatio,
            string quality, string audioDevice)
        {
            // Differs from InitVideoSetting only in the Changed action type; both append to the
            // same list and go to the same file.
            var model = new VideoSetting
            {
                EnableVideoCapture = isEnabled,
                Shortcut = base.GetHotkeyString(shortcut) ?? string.Empty,
                SaveDirectory = saveDirectory ?? string.Empty,
                AspectRatio = aspectRatio,
                Quality = quality,
                AudioDevice = audioDevice ?? string.Empty,
                ActionType = VideoSettingActionTypes.Changed,
                Timestamp = S3AvroFormater.GetUtcNow()
            };
            this._videoSettings.Add(model);
        }
    }
}
