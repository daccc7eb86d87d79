/*
 * Adds a parsed event type to stream events. The raw event name is first matched against
 * StreamingEventType member names and then against a few fixed rtmp strings. A name that matches
 * neither leaves EventType null.
 */
using Ixtelin.GameCaster.Models.InGame;
using System;

namespace Ixtelin.GameCaster.Models.Native
{
    public class StreamEventArgs : OverlayEventArgs
    {
        public StreamEventArgs(string _event, string value, string desc) : base(_event, value, desc)
        {
            StreamingEventType streamingEventType;
            // TryParse matches member names case-sensitively and also accepts numeric text, so "3"
            // succeeds and yields value 3 whether or not a member has it.
            if (Enum.TryParse(_event, out streamingEventType))
            {
                EventType = streamingEventType;
                return;
            }

            switch (_event)
            {
                // Both exception strings collapse to the single init_exception type.
                case "rtmp:socket write exception:strm:0":
                case "rtmp:init exception:strm:0":
                    EventType = StreamingEventType.init_exception;
                    break;
                case "rtmp:connection:strm:0":
                    EventType = StreamingEventType.rtmp_connection_strm;
                    break;
                case "rtmp:diskwritefailure:rec":
                    EventType = StreamingEventType.diskwritefailure_rec;
                    // The disk-failure cases also replace Event with the member name, so handlers
                    // see the same text a direct enum match would have kept. The other rtmp cases
                    // keep the raw string.
                    Event = "diskwritefailure_rec";
                    break;
                case "rtmp:diskwritefailure:strm":
                    EventType = StreamingEventType.diskwritefailure_strm;
                    Event = "diskwritefailure_strm";
                    break;
            }
        }

        /// <summary>
        /// Null when neither lookup matched.
        /// </summary>
        public StreamingEventType? EventType { get; set; }
    }
}
