using Ixtelin.GoogleAnalytics.Core;
using Ixtelin.GoogleAnalytics.Core.Parameters;
using Ixtelin.GoogleAnalytics.Core.PayloadData;

namespace MelraZo.GoogleAnalytics
{
    /// <summary>
    /// Wrapper class used for event tracking
    /// Contains enough information to specify what the user is doing in the application
    /// </summary>
    public sealed class EventTrackingDataExt : PayloadDataBase
    {
        /// <summary>
        /// Parameters used in event tracking context
        /// </summary>
        public AppTrackingParameters AppTrackingParameters { get; set; }

        /// <summary>
        /// System Information Parameters to track
        /// </summary>
        public SystemInfoParameters SystemInfoParameters { get; set; }

        /// <summary>
        /// Event Parameters from google analytics library to track
        /// </summary>
        public EventTrackingParameters EventTrackingParameters { get; set; }

        /// <summary>
        /// Ctor for a event payload data instance
        /// </summary>
        /// <param name="generalParameters">Mandatory general parameters that contain project id, client id, language, etc</param>
        /// <param name="userParameters">Mandatory user parameters that contain the user ip</param>
        /// <param name="eventTrackingParameters">The event tracking parameters OPTIONAL parameters that can be used to analyse Events within analytics service</param>
        /// <param name="appTrackingParameters">The App Tracking parameters OPTIONAL parameters that are used to track user activity within the application</param>
        /// <param name="systemInfoParameters">The System Information Parameters OPTIONAL parameters that track the user’s operating system</param>
        public EventTrackingDataExt(
            GeneralParameters generalParameters,
            UserParameters userParameters,
            EventTrackingParameters eventTrackingParameters = null,
            AppTrackingParameters appTrackingParameters = null,
            SystemInfoParameters systemInfoParameters = null)
            : base(
                generalParameters,
                new HitParameters(HitType.Event),
                userParameters)
        {
            // Optional groups are stored as given, including null; nothing here defaults or
            // validates them, and the properties can still be replaced after construction before
            // the payload is produced.
            EventTrackingParameters = eventTrackingParameters;
            AppTrackingParameters = appTrackingParameters;
            SystemInfoParameters = systemInfoParameters;
        }

        /// <summary>
        /// This is the method that extends the parent class producing the payload data that will be sent to GA
        /// </summary>
        /// <returns>A concatenated string that contains all the data</returns>
        protected override string ProducePlainPayloadData()
        {
            // Starts from the base-class general, hit and user parameters, so every payload
            // carries those before the optional groups are appended.
            var compositor = InitGenericParameters();
            // The three optional groups are added in this fixed order, which sets their order in
            // the payload text; any of them may be null when the constructor left it unset.
            compositor.Add(EventTrackingParameters);
            compositor.Add(AppTrackingParameters);
            compositor.Add(SystemInfoParameters);

            // The payload is built from the current property values each time this runs, so
            // changes made after construction are reflected.
            return compositor.ToString();
        }
    }
}
