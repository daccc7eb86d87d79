/*
 * Holds one game's FPS background settings, keyed by a Guid string, and is marked serializable.
 */
using System;

namespace MelraZo.Interfaces.Games.Models
{
    [Serializable]
    public class FPSBackground
    {
        public string Guid { get; set; }
        public string Background { get; set; }
        public double Opacity { get; set; }
        public string BackgroundImgPath { get; set; }

        /// <summary>
        /// Builds a new object with all four properties copied, so later assignments to the copy do
        /// not touch this one.
        /// </summary>
        public FPSBackground Copy()
        {
            return new FPSBackground()
            {
                Guid = this.Guid,
                Background = this.Background,
                Opacity = this.Opacity,
                BackgroundImgPath = this.BackgroundImgPath
            };
        }
    }
}
