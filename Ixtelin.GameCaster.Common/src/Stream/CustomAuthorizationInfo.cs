/*
 * Custom RTMP stream credentials, filled as strings through the base ImportData.
 */
namespace Ixtelin.GameCaster.Common.Stream
{
    public class CustomAuthorizationInfo : BaseStreamAuthorizationInfo<CustomAuthorizationInfo>
    {
        public string RtmpURL { get; set; }
        public string ShareURL { get; set; }
        public string StreamKey { get; set; }
    }
}
