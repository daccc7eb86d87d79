/*
 * Third-party platforms with explicit numbers 1 to 14 and no gaps; Unknown = 0 is what an unset
 * field reads as.
 */
namespace MelraZo.Interfaces.Account.Model
{
    /// <summary>
    /// 第三方平台
    /// </summary>
    public enum ThirdpartPlatforms
    {
        Unknown = 0,
        Facebook = 1,
        Twitter = 2,
        YouTube = 3,
        Twitch = 4,
        Hitbox = 5,
        Steam = 6,
        Azubu = 7,
        Panda = 8,
        Douyu = 9,
        Imgur = 10,
        YouNow = 11,
        MyCamSolo = 12,
        MyCamDuo = 13,
        Battlenet = 14
    }
}
