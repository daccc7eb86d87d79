/*
 * Device states: NotPresent is 0, Active 1, Disable 2.
 */
namespace Ixtelin.GameCaster.Models
{
    public enum InOutputDeviceStatus
    {
        NotPresent = 0,
        Active,
        Disable
    }
}
