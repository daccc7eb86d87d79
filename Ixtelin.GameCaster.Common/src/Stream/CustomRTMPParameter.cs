/*
 * Plain holder for a custom RTMP URL, stream key and share URL.
 */
namespace Ixtelin.GameCaster.Common.Stream
{
    public class CustomRTMPParameter
    {
        public string RtmpURL { get; set; }
        public string StreamKey { get; set; }
        public string ShareURL { get; set; }
    }
}
