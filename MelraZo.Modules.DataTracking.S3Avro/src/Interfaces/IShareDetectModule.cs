/*
 * Tracking contract for capture and sharing. Screenshots and video clips are tied to a game, and
 * video clips are bounded by UTC start and end times. Either content type can be shared to a
 * social network. The screenshot and video settings are each reported by an Init method and a
 * Change method of identical signature.
 */
using System;
using MelraZo.Modules.DataTracking.S3Avro.Models;

namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IShareDetectModule : IDetectModule
    {
        void CaptureScreenshot(string gameName, string gameEntryID);
        void CaptureVideo(string gameName, string gameEntryID, DateTime startTimeUTC, DateTime endTimeUTC);

        void Sharing(SharingContentTypes contentType, SharingSocialNetworks socialNetwork, string gameName, string gameEntryID);

        void InitScreenshotSetting(bool isEnabled,
            string shortcut,
            string saveDirectory,
            ScreenshotFileTypes fileType);
        void ChangeScreenshotSetting(bool isEnabled,
            string shortcut,
            string saveDirectory,
            ScreenshotFileTypes fileType);

        /// <summary>
        /// Aspect ratio, quality and audio device are passed as free strings, not as enums such as
        /// VideoQualities.
        /// </summary>
        void InitVideoSetting(bool isEnabled,
            string shortcut,
            string saveDirectory,
            string aspectRatio,
            string quality,
            string audioDevice);
        void ChangeVideoSetting(bool isEnabled,
            string shortcut,
            string saveDirectory,
            string aspectRatio,
            string quality,
            string audioDevice);
    }
}
