/*
 * Lists image formats; PNG is pinned to 3, leaving 2 unassigned.
 */
namespace Ixtelin.GameCaster.Common.Capture
{
    public enum ImageType
    {
        BMP,
        JPEG,
        PNG = 3,
    }
}
