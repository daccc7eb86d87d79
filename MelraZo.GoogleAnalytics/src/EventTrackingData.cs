/*
 * Defines the enums for event categories, launch methods and triggers, and builds the payload for
 * an event hit. Each enum starts at 0 and counts up in the order its members are declared.
 * CortexEventTrackingData creates its own HitParameters with HitType.Event. It first gets the base
 * compositor, which already holds the app-tracking and system-info groups, then adds the
 * event-tracking group, and adds custom dimensions only when they are set.
 */
using Ixtelin.GoogleAnalytics.Core;
using Ixtelin.GoogleAnalytics.Core.Parameters;
using Ixtelin.GoogleAnalytics.Core.PayloadData;

namespace MelraZo.GoogleAnalytics
{
    /// <summary>
    /// Backed by a byte, so values run from System at 0 to Rewards at 5.
    /// </summary>
    public enum EventCategory : byte
    {
        System = 0,
        Boost,
        Game,
        Gamecaster,
        Deals,
        Rewards,
    }

    // Types of Claim Paid Game flow triggers
    public enum ClaimPaidGameEventTriggers
    {
        GameExit = 0,
        Retry,
        PreviousAppRun,
    }

    // Types of game launch method,
    public enum GameLaunchMethod : byte
    {
        External = 0,
        MainUI,
        Systray,
    }


    /// <summary>
    /// Backed by a byte, with values from Automatic at 0 to Hotkey at 3.
    /// </summary>
    public enum BoostAndRestoreTriggerType : byte
    {
        Automatic = 0,
        MainUI,
        Systray,
        Hotkey,
    }


    // Types of gamecaster end trigger
    public enum GamecasterEndTriggerType : byte
    {
        Hotkey = 0,
        InGameOverlay,
        MainUI,
        OutGameNotifcationWindow,
        GameExit,
        Unexplained,
    }

    // Types of gamecaster start trigger
    public enum GamecasterStartTriggerType : byte
    {
        Hotkey = 0,
        InGameOverlay,
    }

    // Types of daily check-in view claim trigger source
    public enum DailyLoginClaimSources
    {
        ClaimButton = 0,
        SystemNotification,
        AppNotification,
        RewardTab,
    }


    /// <summary>
    /// Sealed, so this is the last step in the compositor chain.
    /// </summary>
    public sealed class CortexEventTrackingData : CortexTrackingDataBase
    {
        /// <summary>
        /// Both groups have public setters and are read each time a payload is produced.
        /// </summary>
        public EventTrackingParameters EventTrackingParameters { get; set; }
        public CustomDimensionParameters CustomDimensionParameters { get; set; }

        public CortexEventTrackingData(GeneralParameters generalParameters, 
                              UserParameters userParameters,
                              AppTrackingParameters appTrackingParameters = null,
                              SystemInfoParameters systemInfoParameters = null,
                              EventTrackingParameters eventTrackingParameters = null,
                              CustomDimensionParameters customDimensionParameters = null) : 
                                base(generalParameters, new HitParameters(HitType.Event), userParameters, appTrackingParameters, systemInfoParameters)
        {
            EventTrackingParameters = eventTrackingParameters;
            CustomDimensionParameters = customDimensionParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            return ProduceDataCompositor().ToString();
        }

        protected override PayloadDataCompositor ProduceDataCompositor()
        {
            var baseCompositor = base.ProduceDataCompositor();
            // The event group is added with no null check, even though the constructor defaults it
            // to null.
            baseCompositor.Add(EventTrackingParameters);

            // Custom dimensions are optional, and when they are null no Add call is made for them.
            if (CustomDimensionParameters != null)
            {
                baseCompositor.Add(CustomDimensionParameters);
            }

            return baseCompositor;
        }
    }
}
