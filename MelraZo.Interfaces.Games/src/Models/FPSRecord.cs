using System;

namespace MelraZo.Interfaces.Games.Models
{
    /// <summary>
    /// One frame-rate sample, taken at DateTime and at the given resolution; Serializable so
    /// records can be stored in a list.
    /// </summary>
    [Serializable]
    public class FPSRecord
    {
        public DateTime DateTime { get; set; }
        public int Fps { get; set; }
        public int ResolutionWidth { get; set; }
        public int ResolutionHeight { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FPSRecord"/> class.
        /// </summary>
        public FPSRecord()
        {
            
        }
    }
}
