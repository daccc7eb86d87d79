/*
 * Streaming services numbered from Twitch 0; CustomRTMP is 7, and Unknown, last, is 9.
 */
namespace Ixtelin.GameCaster.Common.Stream
{
    public enum StreamingPlatform
    {
        Twitch = 0,
        Youtube,
        Azubu,
        IxtelinTV,
        Hitbox,
        Douyu,
        PandaTV,
        CustomRTMP,
        Picarto,
        Unknown
    }
}
