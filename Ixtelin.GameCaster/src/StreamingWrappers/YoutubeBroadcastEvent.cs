using Ixtelin.GameCaster.Common.Capture;

namespace Ixtelin.GameCaster.StreamingWrappers
{
    /// <summary>
    /// A YouTube live event. The string properties are filled by name from the "youtube" service's
    /// numbered result keys, so each of them must stay a string; IsDefault is a field so that fill
    /// passes it by.
    /// </summary>
    public class YoutubeBroadcastEvent
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string PrivacyStatus { get; set; }
        public string ScheduledStartTime { get; set; }
        public string ScheduledEndTime { get; set; }
        public string BoundStreamId { get; set; }
        public string EnableMonitorStream { get; set; }
        public string EnableDvr { get; set; }
        public string EnableEmbed { get; set; }
        public string RecordFromStart { get; set; }
        public Resolution Resolution { get; set; }

        public bool IsDefault;
    }

    /// <summary>
    /// A YouTube live stream, filled by name from the "youtube" service's result keys.
    /// </summary>
    public class YoutubeStream
    {
        public string id { get; set; }
        public string title { get; set; }
        public string format { get; set; }
        public string streamName { get; set; }
        public string ingestionAddress { get; set; }
        public string channelId { get; set; }
        public string streamStatus { get; set; }
    }

    /// <summary>
    /// Login page shown to the user: its address and window title.
    /// </summary>
    public class StreamingLoginParameter
    {
        public string Url { get; set; }
        public string Title { get; set; }
    }
}
