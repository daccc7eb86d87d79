/*
 * Streaming service targets, including a custom RTMP endpoint.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum StreamingServiceTypes
    {
        Twitch,
        Youtube,
        Azubu,
        IxtelinTV,
        Hitbox,
        CustomRTMP
    }
}
