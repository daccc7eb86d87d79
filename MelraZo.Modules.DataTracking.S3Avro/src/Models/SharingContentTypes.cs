/*
 * Content kinds that can be shared: a screenshot or a video.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum SharingContentTypes
    {
        Screenshot, 
        Video
    }
}
