/*
 * Groups the fields of a Hitbox account, with names kept in snake_case.
 */
namespace Ixtelin.GameCaster.Models.Account.Hitbox
{
    internal class HitboxAccountInfo
    {
        private string access { get; set; }
        private string app { get; set; }
        private string authToken { get; set; }
        private string followers { get; set; }
        /// <summary>
        /// Counts and flags such as this one are stored as text, not as numbers.
        /// </summary>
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
