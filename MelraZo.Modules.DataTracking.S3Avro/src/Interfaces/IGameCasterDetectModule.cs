/*
 * Tracking contract for game capture. Recording, streaming and image capture are each tied to a
 * game name and entry id. Each configuration area has its own setter that takes a dedicated config
 * object, and device plug events are recorded with an in or out action.
 */
using Ixtelin.GameCaster.Common.Stream;
using MelraZo.Modules.DataTracking.S3Avro.Models;
namespace MelraZo.Modules.DataTracking.S3Avro.Interfaces
{
    public interface IGameCasterDetectModule : IDetectModule
    {
        void StartRecording(string gameName, string gameEntryID, string deviceName);
        void StopRecording(string gameName, string gameEntryID);
        /// <summary>
        /// Streaming additionally records the target platform, the device name and the
        /// isWinonaExist flag.
        /// </summary>
        void StartStreaming(string gameName, string gameEntryID, StreamingPlatform streamingPlatform, string deviceName, bool isWinonaExist);
        void StopStreaming(string gameName, string gameEntryID);
        void CaptureImage(string gameName, string gameEntryID);

        void SetBasicConfig(GameCasterBasicConfig config);
        void SetStreamConfig(GameCasterStreamConfig config);
        void SetCaptureConfig(GameCasterCaptureConfig config);
        void SetDevicesConfig(GameCasterDevicesConfig config);
        void SetFPSConfig(GameCasterFPSConfig config);
        void SetShortcutKeyConfig(GameCasterShortcutKeyConfig config);
        void SetSimbaConfig(GameCasterSimbaConfig config);
        void RecordSimbaPlugEvent(SimbaPlugEventActionTypes actionType);
    }
}
