/*
 * Plain payload for the capture, record and stream events: game and platform names, a TimeSpan,
 * the trigger, video card name, a flag and a session ID.
 */
namespace MelraZo.Interfaces.Gamecaster.Modes
{
    using System;

    public class GamecasterOperationInfo
    {
        public string GameName { get; set; }

        public string StreamPlatform { get; set; }

        public TimeSpan Time { get; set; }

        public GamecasterEventTrigger Trigger { get; set; }

        public string VideoCardName { get; set; }

        public bool IsWinonaExist { get; set; }

        public String SessionID { get; set; }
    }
}
