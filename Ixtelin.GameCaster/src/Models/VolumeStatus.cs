namespace Ixtelin.GameCaster.Models
{
    /// <summary>
    /// Whether an audio device is on, and its volume (0-100).
    /// </summary>
    public class VolumeStatus
    {
        public bool IsOpen { get; set; }

        public int Volume { get; set; }
    }
}
