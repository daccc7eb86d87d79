/*
 * Hitbox credential holding one token, filled through the base ImportData.
 */
namespace Ixtelin.GameCaster.Common.Stream
{
    public class HitboxAuthorizationInfo : BaseStreamAuthorizationInfo<HitboxAuthorizationInfo>
    {
        public string Token { set; get; }
    }
}
