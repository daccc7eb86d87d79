/*
 * Builds the shared payload for the tracking hits by extending the core payload with app-tracking
 * and system-info parameter groups. The constructor passes general, hit and user parameters to the
 * base and keeps the two optional groups. ProduceDataCompositor takes the base compositor and adds
 * both groups, and ProducePlainPayloadData turns that compositor into a string.
 */
using Ixtelin.GoogleAnalytics.Core;
using Ixtelin.GoogleAnalytics.Core.Parameters;
using Ixtelin.GoogleAnalytics.Core.PayloadData;

namespace MelraZo.GoogleAnalytics
{
    public class CortexTrackingDataBase : PayloadDataBase
    {
        /// <summary>
        /// Set only by the constructor, so it stays fixed for the object's lifetime.
        /// </summary>
        public AppTrackingParameters AppTrackingParameters { get; private set; }
        public SystemInfoParameters SystemInfoParameters { get; private set; }

        public CortexTrackingDataBase(GeneralParameters generalParameters, 
                                      HitParameters hitParameters,
                                      UserParameters userParameters,
                                      AppTrackingParameters appTrackingParameters = null,
                                      SystemInfoParameters systemInfoParameters = null) : base(generalParameters, hitParameters, userParameters)
        {
            AppTrackingParameters = appTrackingParameters;
            SystemInfoParameters = systemInfoParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            return ProduceDataCompositor().ToString();
        }

        protected override PayloadDataCompositor ProduceDataCompositor()
        {
            var baseCompositor = base.ProduceDataCompositor();

            // Both groups are passed to Add even when the constructor left them null; subclasses
            // call this method first and then add their own groups.
            baseCompositor.Add(AppTrackingParameters);
            baseCompositor.Add(SystemInfoParameters);

            return baseCompositor;
        }
    }
}
