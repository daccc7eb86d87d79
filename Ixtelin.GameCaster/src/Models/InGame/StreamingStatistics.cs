/*
 * Counts of dropped and coded frames for a stream.
 */
namespace Ixtelin.GameCaster.Models.InGame
{
    class StreamingStatistics
    {
        public int Frmdropped { get; set; }

        public int Frmcoded { get; set; }
    }
}
