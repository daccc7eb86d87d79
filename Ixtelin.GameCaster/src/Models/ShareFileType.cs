/*
 * Kinds of content to share: image, video or text.
 */
namespace Ixtelin.GameCaster.Models
{
    public enum ShareFileType
    {
        Image,
        Video,
        Text
    }
}
