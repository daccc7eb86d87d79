/*
 * Capture quality levels numbered Standard 0 through UltraHigh 3.
 */
namespace Ixtelin.GameCaster.Common.Capture
{
    public enum Quality
    {
        Standard,
        High,
        VeryHigh,
        UltraHigh
    }
}
