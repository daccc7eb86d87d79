/*
 * Holds a Hitbox token and name. Equals needs both strings to match, and anything that is not a
 * HitboxInfo, null included, is unequal.
 */
using Newtonsoft.Json;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Models.Account
{
    public class HitboxInfo
    {
        public string Token { get; set; }

        public string Name { get; set; }

        public override bool Equals(object obj)
        {
            var hitbox = obj as HitboxInfo;
            if (hitbox == null)
            {
                return false;
            }
            return hitbox.Token == Token && hitbox.Name == Name;
        }

        public override int GetHashCode() => base.GetHashCode();
    }
}
