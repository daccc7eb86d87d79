/*
 * Boost mode choice between the recommended set and a custom set.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum BoostModes
    {
        Recommend,
        Custom
    }
}
