/*
 * Streaming status values, numbered Connecting 0 through Complete 7.
 */
namespace Ixtelin.GameCaster.Common.Stream
{
    public enum StreamingStatus
    {
        Connecting = 0,
        Connected,
        TestingBandwidth,
        LiveStarting,
        Publishing,
        Ready,
        Live,
        Complete
    }
}
