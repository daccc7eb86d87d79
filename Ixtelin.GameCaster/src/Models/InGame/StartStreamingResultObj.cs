/*
 * Outcome of starting a stream: the result code, the live link, the resolution used and an untyped
 * extra parameter.
 */
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Common.Stream;

namespace Ixtelin.GameCaster.Models.InGame
{
    public class StartStreamingResultObj
    {
        public string LiveLink { get; set; }

        public StartStreamingResult Result { get; set; }

        public Resolution Resolution { get; set; }

        public object Parameter { get; set; }
    }
}
