/*
 * Links a share platform to the URL used for its login.
 */
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCaster.Models.InGame
{
    class ShareLoginUrl
    {
        public SharePlatform Platform { get; set; }

        public string Url { get; set; }
    }
}
