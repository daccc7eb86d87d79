/*
 * Video quality levels, from standard to ultra high.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum VideoQualities
    {
        Standard,
        High,
        VeryHigh,
        UltraHigh,
    }
}
