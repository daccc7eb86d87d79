/*
 * Game cover kinds: default cover, custom cover, or an icon.
 */
namespace MelraZo.Modules.DataTracking.S3Avro.Models
{
    public enum GameCoverTypes
    {
        DefaultCover,
        CustomCover,
        Icon
    }
}
