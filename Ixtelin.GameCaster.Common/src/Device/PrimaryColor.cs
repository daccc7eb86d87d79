/*
 * Red, green and blue are numbered 0 to 2; None is 3.
 */
namespace Ixtelin.GameCaster.Common.Device
{
    public enum PrimaryColor
    {
        Red = 0,
        Green = 1,
        Blue = 2,
        None = 3
    }
}
