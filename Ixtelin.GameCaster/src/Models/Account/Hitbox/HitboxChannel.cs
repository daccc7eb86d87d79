/*
 * Maps a Hitbox channel record to and from JSON. Each JsonProperty attribute binds a snake_case
 * JSON name to a Pascal-case property when Newtonsoft serializes or deserializes it. Most values
 * stay strings, even the counts, flags and timestamps, so callers parse them as needed.
 */
using Newtonsoft.Json;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Models.Account.Hitbox
{
    public class HitboxChannel
    {
        [JsonProperty("followers")]
        public string Followers { get; set; }

        [JsonProperty("user_id")]
        public string UserId { get; set; }

        [JsonProperty("user_name")]
        public string UserName { get; set; }

        [JsonProperty("user_status")]
        public string UserStatus { get; set; }

        [JsonProperty("user_logo")]
        public string UserLogo { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET stores whatever token arrives: a primitive value, or a
        /// JToken for objects and arrays.
        /// </summary>
        [JsonProperty("user_cover")]
        public object UserCover { get; set; }

        [JsonProperty("user_logo_small")]
        public string UserLogoSmall { get; set; }

        [JsonProperty("user_partner")]
        public string UserPartner { get; set; }

        [JsonProperty("partner_type")]
        public string PartnerType { get; set; }

        [JsonProperty("user_beta_profile")]
        public string UserBetaProfile { get; set; }

        /// <summary>
        /// The live flag is kept as a string, so callers must interpret its text themselves.
        /// </summary>
        [JsonProperty("media_is_live")]
        public string MediaIsLive { get; set; }

        [JsonProperty("media_live_since")]
        public string MediaLiveSince { get; set; }

        [JsonProperty("user_media_id")]
        public string UserMediaId { get; set; }

        [JsonProperty("twitter_account")]
        public object TwitterAccount { get; set; }

        /// <summary>
        /// Like TwitterAccount, this is left untyped, so a boolean or a string both load without
        /// conversion.
        /// </summary>
        [JsonProperty("twitter_enabled")]
        public object TwitterEnabled { get; set; }

        [JsonProperty("livestream_count")]
        public string LivestreamCount { get; set; }

        [JsonProperty("channel_link")]
        public string ChannelLink { get; set; }
    }
}
