/*
 * Azubu stream credentials (key, RTMP URL and stream name), filled as strings by the base
 * ImportData.
 */
namespace Ixtelin.GameCaster.Common.Stream
{
    public class AzubuAuthorizationInfo : BaseStreamAuthorizationInfo<AzubuAuthorizationInfo>
    {
        public string Key { set; get; }
        public string RtmpUrl { get; set; }
        public string StreamName { get; set; }
    }
}
