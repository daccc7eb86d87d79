/*
 * Holds the key, channel name, stream name and RTMP URL for one Azubu stream target, and counts
 * two targets equal when all four strings match.
 */
using Newtonsoft.Json;

namespace Ixtelin.GameCaster.Models.Account
{
    class AzubuInfo
    {
        public string Key { get; set; }

        public string ChannelName { get; set; }

        public string StreamName { get; set; }

        public string RtmpUrl { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            var azubu = obj as AzubuInfo;
            if (azubu == null)
            {
                // Any other non-null object is read through dynamic binding, so if it lacks one of
                // these four members the lookup throws at run time instead of returning false.
                dynamic other = obj;
                azubu = new AzubuInfo
                {
                    ChannelName = other.ChannelName,
                    Key = other.Key,
                    RtmpUrl = other.RtmpUrl,
                    StreamName = other.StreamName
                };
            }

            // String == compares by value, so two null fields count as equal.
            return Key == azubu.Key && ChannelName == azubu.ChannelName && StreamName == azubu.StreamName && RtmpUrl == azubu.RtmpUrl;
        }

        public override int GetHashCode() => base.GetHashCode();
    }
}
