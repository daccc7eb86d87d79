/*
 * Wraps a process-wide singleton that turns application events (install, start and exit, game
 * launch, boost, deals, rewards, recording and streaming) into analytics hits and posts them
 * through a HitsTracker. Initialize must run first. It loads or creates a per-user client ID in
 * the registry, builds one shared event payload with the tracking, user, app and system
 * parameters, sets the User-Agent header and turns on NeedSendHit. Each Send method checks
 * NeedSendHit, builds its payload and awaits a POST through HitsTracker.SendHit, then returns its
 * SendingHitResult. Event hits reuse and overwrite the shared payload, while exception and
 * user-timing hits are built from fresh parameter objects on every call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Win32;
using Ixtelin.GoogleAnalytics.Core;
using Ixtelin.GoogleAnalytics.Core.Parameters;

namespace MelraZo.GoogleAnalytics
{
    //Google Analytics Doc:
    //https://developers.google.com/analytics/devguides/collection/protocol/v1/devguide

    public sealed class CortexGAHitsTracker
    {
        /// <summary>
        /// Returns the single instance created by the static field initializer. The private
        /// constructor keeps other code from making more, so all callers share ClientID,
        /// NeedSendHit and the event payload.
        /// </summary>
        public static CortexGAHitsTracker Instance { get { return _gaHitTracker; } }

        /// <summary>
        /// Read from the registry value ClientID. When that value is missing or empty, a new GUID
        /// string is made and written back. Set only during Initialize.
        /// </summary>
        public string ClientID { get; private set; }

        public string TrackingID { get; private set; }

        /// <summary>
        /// Taken from Initialize's currentVersion and sent as the application version in every hit.
        /// </summary>
        public string CurrentVersion { get; private set; }

        /// <summary>
        /// Stays false until Initialize finishes, so every Send call made before then returns the
        /// not-sent result without touching the still-null hits tracker.
        /// </summary>
        public bool NeedSendHit { get; private set; }

        #region Private
        /// <summary>
        /// Created eagerly when the type is first used. The constructor does nothing, so the
        /// instance cannot send anything until Initialize is called.
        /// </summary>
        static readonly CortexGAHitsTracker _gaHitTracker = new CortexGAHitsTracker();

        /// <summary>
        /// Built in Initialize and given the header list; every Send method posts through it.
        /// </summary>
        private HitsTracker _hitsTracker;        
        /// <summary>
        /// Holds only the User-Agent header assembled in Initialize.
        /// </summary>
        private List<KeyValuePair<string, string>> _httpHeaders;
        /// <summary>
        /// Single payload shared by all event hits. InitBaseParameters fills its fixed parameters
        /// once, and each event hit replaces the event and custom dimension parameters before
        /// sending. The Send methods pass this same object, so building a new event overwrites
        /// whatever an earlier call put there.
        /// </summary>
        private CortexEventTrackingData _eventTrackingData;
        /// <summary>
        /// Copied from Initialize's hitNumber after the check that it is at least 1.
        /// </summary>
        private int _hitNumber;
        
        #endregion

        private CortexGAHitsTracker() { }

        #region Sending hit

        /// <summary>
        /// Install event in the System category with no label, value or custom dimensions.
        /// </summary>
        public async Task<SendingHitResult> SendInstallHitAsync()
        {
            // Guard repeated in every Send method: nothing is built or sent while NeedSendHit is
            // false, and the caller gets a result built from false, an empty string and null.
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            // The category is passed as the EventCategory enum and sent as its member name, here
            // System.
            var eventData = GenerateEventTackingData(EventCategory.System, "Install");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendUninstallHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Uninstall");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// The previous version is sent as the event label, while the current version travels in
        /// the app parameters, so one hit carries both versions.
        /// </summary>
        public async Task<SendingHitResult> SendUpgradeHitAsync(string upgradeFromVersion)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Upgrade", upgradeFromVersion);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Start and Exit hits share one action each and tell the cause apart only by label, e.g.
        /// Start with label Manual versus Start with label Automatic start at boot.
        /// </summary>
        public async Task<SendingHitResult> SendStartCortexWithAutoBootHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Start", "Automatic start at boot");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendStartCortexWithManualHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Start", "Manual");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendExitCortexWithClosingComputerHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Exit", "Exit at shutdown");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendExitCortexWithManualHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Exit", "Manual");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendLoginHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Login");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendLogoutHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Logout");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Theme changes use one action whose label names the new theme.
        /// </summary>
        public async Task<SendingHitResult> SendThemeChangeToDarkAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Change theme", "Dark");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendThemeChangeToLightAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Change theme", "Light");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Sends an exception hit rather than an event. A null or empty description returns the
        /// not-sent result without building anything. isFatal defaults to True.
        /// </summary>
        public async Task<SendingHitResult> SendExceptionHitAsync(string description, BooleanFlag isFatal = BooleanFlag.True)
        {
            if (!NeedSendHit || string.IsNullOrEmpty(description))
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            // Descriptions over 150 characters are cut, e.g. a 200-character message arrives as
            // its first 150 characters.
            if (description.Length > 150)
            {
                description = description.Substring(0, 150);
            }
            // Exception data is built from new parameter objects, so the shared event payload
            // keeps its last event untouched.
            var exceptionData = GenerateExceptionTackingData(description, isFatal);
            return await _hitsTracker.SendHit(SendMethod.Post, exceptionData);
        }

        /// <summary>
        /// Reports an error as an ordinary event so that a longer text fits, carried in the label.
        /// Category and action default to Crash and Cortex. A null or empty description returns the
        /// not-sent result.
        /// </summary>
        public async Task<SendingHitResult> SendExceptionEventHitAsync(string description, string category = "Crash", string action = "Cortex")
        {
            if (!NeedSendHit || string.IsNullOrEmpty(description))
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            // The category here is a raw string, unlike GenerateEventTackingData, which takes it
            // from an EventCategory member name.
            var eventParameter = new EventTrackingParameters(category, action);
            // Labels are cut at 500 characters, e.g. a 750-character description sends its first
            // 500.
            if (description.Length > 500)
            {
                description = description.Substring(0, 500);
            }
            eventParameter.Label = description;
            // The shared tracking data is reused, so the custom dimensions of the previous hit
            // are cleared as in GenerateEventTackingData.
            _eventTrackingData.EventTrackingParameters = eventParameter;
            _eventTrackingData.CustomDimensionParameters = null;
            return await _hitsTracker.SendHit(SendMethod.Post, _eventTrackingData);
        }

        /// <summary>
        /// The four Open main UI hits differ only in the label naming where the window was opened
        /// from: Systray, External, Automatic start at boot or Post game report.
        /// </summary>
        public async Task<SendingHitResult> SendOpenMainUIFromSystrayHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Open main UI", "Systray");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendOpenMainUIFromExternalHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Open main UI", "External");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendOpenMainUIFromAutoStartHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Open main UI", "Automatic start at boot");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendOpenMainUIFromGameReportNotificationHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Open main UI", "Post game report");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendCloseMainUIHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.System, "Close main UI");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// The game name goes into custom dimension 3, and the launch method's enum member name
        /// goes into the label.
        /// </summary>
        public async Task<SendingHitResult> SendLaunchGameHitAsync(string gameName, GameLaunchMethod launchGameMethod)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            // A new dictionary is made per call, so dimensions from one hit never carry over to
            // another through the shared payload.
            var customDimensionData = new Dictionary<byte, string>();
            customDimensionData[3] = gameName;
            var eventData = GenerateEventTackingData(EventCategory.Game, "Launch game", launchGameMethod.ToString(), null, customDimensionData);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// The play length is passed through unchanged as the event value, with no label and the
        /// game in dimension 3.
        /// </summary>
        public async Task<SendingHitResult> SendExitGameHitAsync(string gameName, long lengthOfGameplay)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var customDimensionData = new Dictionary<byte, string>();
            customDimensionData[3] = gameName;
            var eventData = GenerateEventTackingData(EventCategory.Game, "Exit game", null, lengthOfGameplay, customDimensionData);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Boost start and restore use the trigger type's enum member name as the label.
        /// </summary>
        public async Task<SendingHitResult> SendBoostStartHitAsync(BoostAndRestoreTriggerType triggerType)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.Boost, "Boost start", triggerType.ToString());
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendBoostRestoreAsync(BoostAndRestoreTriggerType triggerType)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.Boost, "Boost restore", triggerType.ToString());
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Opening and closing deals are separate actions in the Deals category with no label.
        /// </summary>
        public async Task<SendingHitResult> SendDealsOpenHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.Deals, "Deals opened");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendDealsCloseHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.Deals, "Deals closed");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Dimension 3 carries the game and dimension 4 the store; the event has no label or value.
        /// </summary>
        public async Task<SendingHitResult> SendOpenStoreForPurchaseHitAsync(string gameName, string storeName)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var customDimensionData = new Dictionary<byte, string>();
            customDimensionData[3] = gameName;
            customDimensionData[4] = storeName;
            var eventData = GenerateEventTackingData(EventCategory.Deals, "Deals purchase", null, null, customDimensionData);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Maps a claim source to its label text. Any value outside the four cases is reported as
        /// Claim button, the same as ClaimButton.
        /// </summary>
        private string ConverterToClaimLabel(DailyLoginClaimSources source)
        {
            switch (source)
            {
                case DailyLoginClaimSources.ClaimButton:
                    return "Claim button";
                case DailyLoginClaimSources.SystemNotification:
                    return "Systray";
                case DailyLoginClaimSources.AppNotification:
                    return "Notification dropdown";
                case DailyLoginClaimSources.RewardTab:
                    return "Rewards tab";
                default:
                    return "Claim button";
            }
        }

        /// <summary>
        /// Maps a paid-game claim trigger to its label text exactly as written. Any trigger other
        /// than the three handled ones yields an empty label.
        /// </summary>
        private string ConverterClaimPaidGameEventTriggerToLabel(ClaimPaidGameEventTriggers trigger)
        {
            switch (trigger)
            {
                case ClaimPaidGameEventTriggers.GameExit:
                    return "Automatically at game end ";
                case ClaimPaidGameEventTriggers.Retry:
                    return "Retry for automatically at game end";
                case ClaimPaidGameEventTriggers.PreviousAppRun:
                    return "Recovery at Cortex restart ";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Start and success hits for the daily-login claim both take their label from
        /// ConverterToClaimLabel, so the same source gives the same label on both.
        /// </summary>
        public async Task<SendingHitResult> SendRewardsClaimDailyLoginStart(DailyLoginClaimSources source)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var label = ConverterToClaimLabel(source);
            var eventData = GenerateEventTackingData(EventCategory.Rewards, "Daily Login claim start", label);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendRewardsClaimDailyLoginSuccess(DailyLoginClaimSources source)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var label = ConverterToClaimLabel(source);
            var eventData = GenerateEventTackingData(EventCategory.Rewards, "Daily Login claim success", label);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Sends a user-timing hit instead of an event. It uses the Rewards category, the variable
        /// Daily Login Claim, the source label and userTimingTime as the time.
        /// </summary>
        public async Task<SendingHitResult> SendRewardsClaimDailyLoginPerformance(DailyLoginClaimSources source, long userTimingTime)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var label = ConverterToClaimLabel(source);
            var userTimingData = GenerateUserTimeTrackingData(EventCategory.Rewards, "Daily Login Claim", label, userTimingTime);
            return await _hitsTracker.SendHit(SendMethod.Post, userTimingData);
        }

        /// <summary>
        /// The trigger label may be empty when the trigger falls outside the mapped cases. The game
        /// name goes into dimension 3.
        /// </summary>
        public async Task<SendingHitResult> SendRewardsClaimPaidGameStart(string gameName, ClaimPaidGameEventTriggers trigger)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var label = ConverterClaimPaidGameEventTriggerToLabel(trigger);
            var customDimensionData = new Dictionary<byte, string>();
            customDimensionData[3] = gameName;
            var eventData = GenerateEventTackingData(EventCategory.Rewards, "Paid to Play claim start", label, null, customDimensionData);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendRewardsClaimPaidGameSuccess(string gameName, ClaimPaidGameEventTriggers trigger)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var label = ConverterClaimPaidGameEventTriggerToLabel(trigger);
            var customDimensionData = new Dictionary<byte, string>();
            customDimensionData[3] = gameName;
            var eventData = GenerateEventTackingData(EventCategory.Rewards, "Paid to Play claim success", label, null, customDimensionData);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Timing hit whose label is the game name itself, since GenerateUserTimeTrackingData takes
        /// no custom dimensions.
        /// </summary>
        public async Task<SendingHitResult> SendRewardsClaimPaidGamePerformance(string gameName, long userTimingTime)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var userTimingData = GenerateUserTimeTrackingData(EventCategory.Rewards, "Paid to Play Claim", gameName, userTimingTime);
            return await _hitsTracker.SendHit(SendMethod.Post, userTimingData);
        }

        /// <summary>
        /// The caller's description is sent unchanged as the label of the Rewards failure event.
        /// </summary>
        public async Task<SendingHitResult> SendRewardsFailedToLoad(string description)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.Rewards, "Failed to open tab", description);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Uses the same action text as the Rewards failure hit; only the Deals category tells the
        /// two apart.
        /// </summary>
        public async Task<SendingHitResult> SendDealsFailedToLoad(string description)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.Deals, "Failed to open tab", description);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Enable and disable are separate actions in the Gamecaster category with no label.
        /// </summary>
        public async Task<SendingHitResult> SendEnableGamecasterHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.Gamecaster, "Gamecaster Enable");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendDisableGamecasterHitAsync()
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var eventData = GenerateEventTackingData(EventCategory.Gamecaster, "Gamecaster Disable");
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Screenshot hits put the game in dimension 3 and take an optional trigger as label.
        /// </summary>
        public async Task<SendingHitResult> SendScreenshotTakenHitAsync(string gameName, GamecasterStartTriggerType? triggerType = null)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            // A null nullable enum maps to a null label, which leaves the label unset; a given
            // trigger gives its enum member name.
            var label = (triggerType == null ? null : triggerType.ToString());
            var customDimensionData = new Dictionary<byte, string>();
            customDimensionData[3] = gameName;
            var eventData = GenerateEventTackingData(EventCategory.Gamecaster, "Screenshot", label, null, customDimensionData);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        public async Task<SendingHitResult> SendRecordStartHitAsync(string gameName, GamecasterStartTriggerType? triggerType = null)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var label = (triggerType == null ? null : triggerType.ToString());
            var customDimensionData = new Dictionary<byte, string>();
            customDimensionData[3] = gameName;
            var eventData = GenerateEventTackingData(EventCategory.Gamecaster, "Record start", label, null, customDimensionData);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// The recording length becomes the event value, alongside the end trigger as label and the
        /// game in dimension 3.
        /// </summary>
        public async Task<SendingHitResult> SendRecordEndHitAsync(string gameName, long lengthOfRecording, GamecasterEndTriggerType? triggerType = null)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var label = (triggerType == null ? null : triggerType.ToString());
            var customDimensionData = new Dictionary<byte, string>();
            customDimensionData[3] = gameName;
            var eventData = GenerateEventTackingData(EventCategory.Gamecaster, "Record end", label, lengthOfRecording, customDimensionData);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// Streaming hits put the game in dimension 3 and the website in dimension 4, the slot that
        /// purchase hits use for the store name.
        /// </summary>
        public async Task<SendingHitResult> SendStreamStartHitAsync(string website, string gameName, GamecasterStartTriggerType? triggerType = null)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var label = (triggerType == null ? null : triggerType.ToString());
            var customDimensionData = new Dictionary<byte, string>();
            customDimensionData[3] = gameName;
            customDimensionData[4] = website;
            var eventData = GenerateEventTackingData(EventCategory.Gamecaster, "Stream start", label, null, customDimensionData);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        /// <summary>
        /// The end-of-stream hit adds the stream length as the event value to the same label and
        /// dimensions as the start hit.
        /// </summary>
        public async Task<SendingHitResult> SendStreamEndHitAsync(string website, string gameName, long lengthOfRecording, GamecasterEndTriggerType? triggerType = null)
        {
            if (!NeedSendHit)
            {
                return new SendingHitResult(false, string.Empty, null);
            }
            var label = (triggerType == null ? null : triggerType.ToString());
            var customDimensionData = new Dictionary<byte, string>();
            customDimensionData[3] = gameName;
            customDimensionData[4] = website;
            var eventData = GenerateEventTackingData(EventCategory.Gamecaster, "Stream end", label, lengthOfRecording, customDimensionData);
            return await _hitsTracker.SendHit(SendMethod.Post, eventData);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Prepares the singleton for sending and must run before any hit goes out. The steps are
        /// ordered: the client ID and tracking ID must exist before InitBaseParameters copies them
        /// into the shared payload, and the hits tracker must exist before NeedSendHit turns on.
        /// Calling it again rebuilds the payload, the headers and the tracker.
        /// </summary>
        public void Initialize(string currentVersion, int hitNumber = 30)
        {
            // An empty version is rejected with ArgumentNullException, the same as a null one.
            if (string.IsNullOrEmpty(currentVersion))
            {
                throw new ArgumentNullException("currentVersion");
            }
            // Zero or negative values throw before any state changes, so a failed call leaves the
            // instance as it was.
            if (hitNumber < 1)
            {
                throw new ArgumentOutOfRangeException("hitNumber", "hitNumber should be equal or larger than 1.");
            }
            CurrentVersion = currentVersion;
            _hitNumber = hitNumber;
            // Runs before InitBaseParameters because UserParameters is built from ClientID.
            GenerateRandomClientID();
            TrackingID = "UA-00000000-0";
            InitBaseParameters();
            _httpHeaders = new List<KeyValuePair<string, string>>();
            // The User-Agent names the app, then in parentheses the OS platform enum name, the OS
            // version number and the full OS version string, separated by semicolons.
            _httpHeaders.Add(new KeyValuePair<string,string>("User-Agent", 
                string.Format("MelraZo PC/1.0 ({0}; {1}; {2})",
                        Environment.OSVersion.Platform.ToString(),
                        Environment.OSVersion.Version.ToString(),
                        Environment.OSVersion.VersionString)));
            _hitsTracker = new HitsTracker();
            _hitsTracker.HttpHeaders = _httpHeaders;
            // Called last so sending is allowed only once the tracker and headers are in place.
            CheckWhetherNeedSendHit();
        }

        /// <summary>
        /// Removes the stored client ID and the NeedSendHit value from the registry. ClientID in
        /// memory and the shared payload keep the old ID until Initialize runs again, which then
        /// creates and stores a new GUID.
        /// </summary>
        public void CleanLocalSavedClientID()
        {
            DeleteRegistryValue("ClientID");
            DeleteRegistryValue("NeedSendHit");
        }

        /// <summary>
        /// Reuses the stored ID across runs so one user keeps one client ID. A new GUID in its
        /// default hyphenated form is made and saved only when none is stored. Write errors are
        /// swallowed, so if saving fails the next run creates yet another GUID.
        /// </summary>
        private void GenerateRandomClientID()
        {
            string clientIDKeyName = "ClientID";
            ClientID = ReadRegistryValue(clientIDKeyName);
            if (string.IsNullOrEmpty(ClientID))
            {
                ClientID = Guid.NewGuid().ToString();
                WriteRegistryValue(clientIDKeyName, ClientID);
            }
        }

        /// <summary>
        /// Returns the value's string form, or an empty string when the key or value is missing or
        /// any exception occurs. Callers therefore treat a read failure the same as absence.
        /// </summary>
        private static string ReadRegistryValue(string keyName)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
                {
                    // The key is opened writable, under the current user's hive, at the same path
                    // that WriteRegistryValue and DeleteRegistryValue use.
                    var key = baseKey.OpenSubKey(@"SOFTWARE\Ixtelin\MelraZo", true);
                    if (key == null)
                    {
                        return string.Empty;
                    }
                    if (key.GetValue(keyName) == null)
                    {
                        return string.Empty;
                    }
                    var value = key.GetValue(keyName);
                    return ((value == null) ? string.Empty : value.ToString());

                }
            }
            catch (Exception)
            { 
            }
            return string.Empty;
        }

        /// <summary>
        /// Creates the key when it is absent and then sets the value. Any exception is swallowed,
        /// so the caller is not told when the value was not stored.
        /// </summary>
        private static void WriteRegistryValue(string keyName, object value)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
                {
                    var key = baseKey.OpenSubKey(@"SOFTWARE\Ixtelin\MelraZo", true);
                    if (key == null)
                    {
                        key = baseKey.CreateSubKey(@"SOFTWARE\Ixtelin\MelraZo");
                    }
                    key.SetValue(keyName, value);
                }
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// Deletes the value when the key exists. Errors are swallowed, including the one .NET
        /// raises for a value that is not there, so repeating the call has no visible effect.
        /// </summary>
        private static void DeleteRegistryValue(string keyName)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default))
                {
                    var key = baseKey.OpenSubKey(@"SOFTWARE\Ixtelin\MelraZo", true);
                    if (key != null)
                    {
                        key.DeleteValue(keyName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the fixed parameters once per Initialize: tracking ID, client ID, app name and
        /// version, installed UI culture name and native screen resolution. It then wraps them in
        /// the shared event payload, which has no event parameters yet.
        /// </summary>
        private void InitBaseParameters()
        {
            var generalParameters = new GeneralParameters(TrackingID);
            var userParameters = new UserParameters(ClientID);
            var appTrackingParameters = new AppTrackingParameters()
            {
                ApplicationName = "MelraZo PC",
                ApplicationVersion = CurrentVersion
            };
            var systemInfoParameters = new SystemInfoParameters();
            // InstalledUICulture is the culture of the OS installation, e.g. en-US, not the
            // current thread's culture.
            systemInfoParameters.UserLanguage = CultureInfo.InstalledUICulture.Name;
            systemInfoParameters.ScreenResolution = GetNativeScreenResolution();
            _eventTrackingData = new CortexEventTrackingData(generalParameters, userParameters, appTrackingParameters,
                                    systemInfoParameters);
        }

        /// <summary>
        /// Returns the desktop's native resolution as width x height, e.g. 1920 and 1080 give
        /// 1920x1080. It reads device capabilities rather than scaled screen sizes. Any exception
        /// yields an empty string.
        /// </summary>
        private string GetNativeScreenResolution()
        {
            try
            {
                //Get the device context of the screen
                var hDevCtx = Win32API.GetDC(IntPtr.Zero);

                //device capability indexes of the native desktop resolution
                int DESKTOPVERTRES = 117;
                int DESKTOPHORZRES = 118;

                //current horizontal and vertical resolution
                int horizontalResolution = Win32API.GetDeviceCaps(hDevCtx, DESKTOPHORZRES);
                int verticalResolution = Win32API.GetDeviceCaps(hDevCtx, DESKTOPVERTRES);

                //release device context
                Win32API.ReleaseDC(IntPtr.Zero, hDevCtx);

                return string.Format("{0}x{1}", horizontalResolution.ToString(), verticalResolution.ToString());

            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds an event from the category enum name, the action, an optional label and value,
        /// and optional custom dimensions keyed by index. It writes them into the shared payload
        /// and returns that same object, so each call overwrites the previous event.
        /// </summary>
        private CortexEventTrackingData GenerateEventTackingData(
            EventCategory category,
            string action,
            string label = null,
            long? value = null,
            IDictionary<byte, string> dimensionData = null)
        {
            var parameter = new EventTrackingParameters(category.ToString(), action);
            parameter.Label = label;
            parameter.Value = value;
            _eventTrackingData.EventTrackingParameters = parameter;
            // Dimensions are cleared when none are given, so a game name set for one hit is not
            // sent again with a later hit that has none.
            if (dimensionData == null)
            {
                _eventTrackingData.CustomDimensionParameters = null;
            }
            else
            {
                _eventTrackingData.CustomDimensionParameters = new CustomDimensionParameters(dimensionData);
            }
            return _eventTrackingData;
        }

        /// <summary>
        /// Builds a fresh exception payload with its own copies of the base parameters. It re-reads
        /// the culture and screen resolution on each call instead of using the shared event
        /// payload.
        /// </summary>
        private CortexExceptionTrackingData GenerateExceptionTackingData(string description, BooleanFlag isFatal)
        {
            var generalParameters = new GeneralParameters(TrackingID);
            var userParameters = new UserParameters(ClientID);
            var appTrackingParameters = new AppTrackingParameters()
            {
                ApplicationName = "MelraZo PC",
                ApplicationVersion = CurrentVersion
            };
            var systemInfoParameters = new SystemInfoParameters();
            systemInfoParameters.UserLanguage = CultureInfo.InstalledUICulture.Name;
            systemInfoParameters.ScreenResolution = GetNativeScreenResolution();
            var exceptionTrackingData = new CortexExceptionTrackingData(generalParameters, userParameters,
                                                                        appTrackingParameters,
                                                                        systemInfoParameters);            
            exceptionTrackingData.ExceptionsParameters.Description = description;
            exceptionTrackingData.ExceptionsParameters.IsFatal = isFatal;
            return exceptionTrackingData;
        }

        /// <summary>
        /// Builds a fresh user-timing payload. The category enum name, the timing variable and the
        /// time go into TimingParameters, and the label is set after construction. Like exception
        /// hits, it leaves the shared event payload alone.
        /// </summary>
        private CortexUserTimeTrackingData GenerateUserTimeTrackingData(
            EventCategory category,
            string variable,
            string label,
            long userTimingTime)
        {
            var generalParameters = new GeneralParameters(TrackingID);
            var userParameters = new UserParameters(ClientID);
            var appTrackingParameters = new AppTrackingParameters()
            {
                ApplicationName = "MelraZo PC",
                ApplicationVersion = CurrentVersion
            };
            var systemInfoParameters = new SystemInfoParameters();
            systemInfoParameters.UserLanguage = CultureInfo.InstalledUICulture.Name;
            systemInfoParameters.ScreenResolution = GetNativeScreenResolution();
            var timingParameters = new TimingParameters(category.ToString(), variable, userTimingTime);
            timingParameters.UserTimingLabel = label;
            var userTimeTrackingData = new CortexUserTimeTrackingData(generalParameters, userParameters, appTrackingParameters,
                systemInfoParameters, timingParameters);
            return userTimeTrackingData;
        }

        /// <summary>
        /// Sets NeedSendHit to true unconditionally; this is the only place the property is
        /// assigned.
        /// </summary>
        private void CheckWhetherNeedSendHit()
        {
            NeedSendHit = true;
        }

        #endregion

    }
}
