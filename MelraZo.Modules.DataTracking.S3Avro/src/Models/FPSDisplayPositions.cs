/*
 * The four screen corners where the FPS display can be placed.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum FPSDisplayPositions
    {
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
}
