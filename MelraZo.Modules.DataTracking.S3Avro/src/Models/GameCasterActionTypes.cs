/*
 * Capture session actions: starting or stopping recording or streaming, and image capture.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum GameCasterActionTypes
    {
        StartRecording,
        StopRecording,
        StartStreaming,
        StopStreaming,
        CaptureImage,
    }
}
