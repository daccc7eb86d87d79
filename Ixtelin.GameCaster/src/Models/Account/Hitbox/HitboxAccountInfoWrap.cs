/*
 * Repeats the account fields of HitboxAccountInfo at the top level and adds a nested data object
 * of that type.
 */
namespace Ixtelin.GameCaster.Models.Account.Hitbox
{
    internal class HitboxAccountInfoWrap
    {
        private string access { get; set; }
        private string app { get; set; }
        private string authToken { get; set; }
        /// <summary>
        /// This nested copy holds the same field set. Nothing in this class keeps it in step with
        /// the outer fields.
        /// </summary>
        private HitboxAccountInfo data { get; set; }

        private string followers { get; set; }
        private string livestream_count { get; set; }
        private string login { get; set; }
        private string superadmin { get; set; }
        private string user_banned { get; set; }
        private string user_banned_channel { get; set; }
        private string user_id { get; set; }
        private string user_logo { get; set; }
        private string user_logo_small { get; set; }
        private string user_name { get; set; }
        private string user_partner { get; set; }
    }
}
