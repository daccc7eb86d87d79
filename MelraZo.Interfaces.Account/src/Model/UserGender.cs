/*
 * Male is the zero value, so an unset UserProfile.Gender reads as Male rather than Unspecified.
 */
namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// 性别
    /// </summary>
    public enum UserGender
    {
        Male = 0,
        Female = 1,
        Unspecified = 2,
    }
}
