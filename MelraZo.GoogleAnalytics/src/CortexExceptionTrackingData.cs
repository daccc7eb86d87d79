/*
 * Builds the payload for an exception hit: the constructor fixes the hit type to Exception and
 * presets the exception parameters, and payload production adds those parameters to the base
 * compositor before turning it into a string.
 */
using Ixtelin.GoogleAnalytics.Core;
using Ixtelin.GoogleAnalytics.Core.Parameters;
using ParameterType = Ixtelin.GoogleAnalytics.Core.Parameters.HitType;

namespace MelraZo.GoogleAnalytics
{
    public sealed class CortexExceptionTrackingData : CortexTrackingDataBase
    {
        public ExceptionsParameters ExceptionsParameters { get; private set; }
        public CortexExceptionTrackingData(GeneralParameters generalParameters,
            UserParameters userParameters, AppTrackingParameters appTrackingParameters = null,
            SystemInfoParameters systemInfoParameters = null) :
            base(generalParameters, new HitParameters(ParameterType.Exception), userParameters, appTrackingParameters, systemInfoParameters)
        {
            // Each new instance reports a fatal crash by default; the private setter means only
            // this class can swap the object.
            ExceptionsParameters = new ExceptionsParameters();
            ExceptionsParameters.Description = "Crash";
            ExceptionsParameters.IsFatal = BooleanFlag.True;
        }

        protected override string ProducePlainPayloadData()
        {
            // The plain payload is just the compositor's text, so it carries the base parameters
            // together with the exception ones.
            return ProduceDataCompositor().ToString();
        }

        protected override PayloadDataCompositor ProduceDataCompositor()
        {
            var dataCompositor = base.ProduceDataCompositor();
            // The base compositor is extended rather than rebuilt, so the shared parameters stay
            // in the payload.
            dataCompositor.Add(ExceptionsParameters);
            return dataCompositor;
        }
    }
}
