/*
 * Holds a YouTube token set (access token, expiry, token type and refresh token), all as strings.
 * Two sets are equal only when all four match.
 */
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Models.Account
{
    public class YoutubeInfo
    {
        public string AccessToken { get; set; }

        /// <summary>
        /// Expiry is kept as text, so equality compares it as written: "3600" and "3600.0" differ.
        /// </summary>
        public string ExpiresIn { get; set; }


        public string TokenType { get; set; }

        public string RefreshToken { get; set; }

        public override bool Equals(object obj)
        {
            var youtube = obj as YoutubeInfo;
            if (youtube == null)
            {
                return false;
            }

            return AccessToken == youtube.AccessToken && ExpiresIn == youtube.ExpiresIn && TokenType == youtube.TokenType && RefreshToken == youtube.RefreshToken;
        }
        public override int GetHashCode() => base.GetHashCode();
    }
}
