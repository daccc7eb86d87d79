/*
 * Builds the payload for a timing hit. The constructor creates its own HitParameters with
 * HitType.Timing, so callers pass no hit parameters. ProduceDataCompositor starts from the base
 * chain and then adds the timing group.
 */
using Ixtelin.GoogleAnalytics.Core;
using Ixtelin.GoogleAnalytics.Core.Parameters;
using Ixtelin.GoogleAnalytics.Core.PayloadData;

namespace MelraZo.GoogleAnalytics
{
    public class CortexUserTimeTrackingData : CortexTrackingDataBase
    {
        /// <summary>
        /// Has a public setter, so it can be replaced after construction; it is read each time a
        /// payload is produced.
        /// </summary>
        public TimingParameters TimingParameters { get; set; }

        public CortexUserTimeTrackingData(GeneralParameters generalParameters,
                              UserParameters userParameters,
                              AppTrackingParameters appTrackingParameters = null,
                              SystemInfoParameters systemInfoParameters = null,
                              TimingParameters timingParameters = null) : 
                                base(generalParameters, new HitParameters(HitType.Timing), userParameters, appTrackingParameters, systemInfoParameters)
        {
            TimingParameters = timingParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            return ProduceDataCompositor().ToString();
        }

        protected override PayloadDataCompositor ProduceDataCompositor()
        {
            var baseCompositor = base.ProduceDataCompositor();
            // Added with no null check, unlike the custom dimensions in the event payload.
            baseCompositor.Add(TimingParameters);

            return baseCompositor;
        }
    }
}
