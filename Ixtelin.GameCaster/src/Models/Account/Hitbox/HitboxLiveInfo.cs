/*
 * Shape of a Hitbox live-media response: a request object, a media type string and an array of
 * livestream entries, each bound by its JSON name.
 */
using Newtonsoft.Json;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Models.Account.Hitbox
{
    public class HitboxLiveInfo
    {
        [JsonProperty("request")]
        public HitboxRequest Request { get; set; }

        [JsonProperty("media_type")]
        public string MediaType { get; set; }

        [JsonProperty("livestream")]
        public HitboxLivestream[] Livestream { get; set; }
    }
}
