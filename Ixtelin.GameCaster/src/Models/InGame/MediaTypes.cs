/*
 * Media filter with explicit values: All 0, Video 1, Picture 2.
 */
namespace Ixtelin.GameCaster.Models.InGame
{
    public enum MediaTypes
    {
        All = 0x00,
        Video = 0x01,
        Picture = 0x02
    }
}
