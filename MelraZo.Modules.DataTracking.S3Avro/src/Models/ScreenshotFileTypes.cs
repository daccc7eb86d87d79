/*
 * Image file formats a screenshot can be saved as.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum ScreenshotFileTypes
    {
        BMP,
        JPEG,
        PNG
    }
}
