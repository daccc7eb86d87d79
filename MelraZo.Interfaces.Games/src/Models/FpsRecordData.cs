using System;

namespace MelraZo.Interfaces.Games.Models
{
    /// <summary>
    /// Summary of one finished frame-rate session of a game, published with FPSRecordFinishedEvent.
    /// </summary>
    public class FpsRecordData
    {
        public string GameName { get; set; }
        public string GameEntryID { get; set; }
        public double MaxFPS { get; set; }
        public double MinFPS { get; set; }
        public double AvgFPS { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Length of the session, in seconds.
        /// </summary>
        public double Duration { get; set; }
    }
}
