/*
 * Webcam background modes: original, dynamic removal, or chroma key.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum WebcamBackgroundModes
    {
        Original,
        IntelRealSenseDynamicBackgroundRemoval,
        ChromaKey
    }
}
