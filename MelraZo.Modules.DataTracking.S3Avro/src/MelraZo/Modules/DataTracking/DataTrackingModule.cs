/*
 * Sets up a Prism module, exported through MEF, that feeds usage tracking from application events.
 * The constructor stores the injected services and creates its own S3AvroService. InitializeEx
 * then runs in a fixed order: InitializeGoogle and InitializeS3Avro, OnStart, one shell-open
 * report, and the OnFirst* snapshots of profile, settings and games. After that it subscribes a
 * handler to each app, game, boost, navigation, deals, gamecaster and user event. Every
 * subscription uses ThreadOption.BackgroundThread, so handlers run on pool threads and may
 * overlap; the fields at the end of the class hold the state they share.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Modularity;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Event;
using MelraZo.Interfaces.Booster;
using MelraZo.Interfaces.Booster.Event;
using MelraZo.Interfaces.Booster.Model;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Games.Interfaces;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Interfaces.Games.Events;
using MelraZo.Interfaces.Gamecaster;
using MelraZo.Interfaces.Gamecaster.Events;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Modules.DataTracking.S3Avro;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.InputInterface;
using System.Windows;


namespace MelraZo.Modules.DataTracking
{
	[ModuleExport(typeof(DataTrackingModule))]
	public partial class DataTrackingModule : IMelraZoModule, IModule
	{
		/// <summary>
		/// MEF builds the module through this constructor. Because of AllowDefault=true,
		/// gamecasterConfigManager is null when no IConfigManager export exists, so any code that
		/// reads _gamecasterConfigManager must allow for null.
		/// </summary>
		[ImportingConstructor]
		public DataTrackingModule( IAccountService accountService,
			IActivationService activationService,
			IBoostService boostService,
			IGamesService gamesService,
			[Import(AllowDefault=true)] IConfigManager gamecasterConfigManager )
		{
			_accountService = accountService;
			_activationService = activationService;
			_boostService = boostService;
			_gamesService = gamesService;
			_gamecasterConfigManager = gamecasterConfigManager;
			// The S3AvroService is created here rather than imported, so each module instance owns
			// its own service object.
			_s3AvroService = new S3AvroService();
		}


		#region IMelraZoModule Members

		/// <summary>
		/// This method and InitializeBeforeLogin are left empty; the module's setup happens in
		/// InitializeEx.
		/// </summary>
		public void Initialize()
		{
		}

		public void InitializeBeforeLogin()
		{
		}

		/// <summary>
		/// The one-time startup reports come before any Subscribe call. This means the values
		/// reported here are first-state snapshots, and the Changed events subscribed below carry
		/// later updates.
		/// </summary>
		public Task InitializeEx()
		{
			LogService.Info( "DataTrackingModule initializing..." );

			InitializeGoogle();

			InitializeS3Avro();

			OnStart();

			// If the app was started with Windows, the trigger is AutoStart; otherwise it is
			// AppLaunchManual.
			ShellOpenTriggers wayToOpenShell = AppService.IsStartedWithWindows ? ShellOpenTriggers.AutoStart : ShellOpenTriggers.AppLaunchManual;
			// OnShellOpenEvent is the same handler that is subscribed to ShellOpenEvent below,
			// called directly once with the startup trigger.
			OnShellOpenEvent( wayToOpenShell );

			// Each OnFirst* call reports the current state once, and a matching change event below
			// covers later updates: SettingsGeneralChangedEvent, BoostConfigChangedEvent and
			// UserProfileChangedEvent.
			OnFirstUserProfile();
			OnFirstSettingsGeneral();
			OnFirstBoostSettings();
			OnFirstGamecasterSettings();
			OnFirstGames();


			#region Subscribe events

			// app events
			EventService.GetEvent<SettingsGeneralChangedEvent>().Subscribe( OnSettingsGeneralChangedEvent, ThreadOption.BackgroundThread );

			// Shell open, hide and state-change events go to three separate handlers.
			EventService.GetEvent<ShellOpenEvent>().Subscribe( OnShellOpenEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<ShellHideEvent>().Subscribe( OnShellHideEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<ShellStateChangedEvent>().Subscribe( OnShellStateChanged, ThreadOption.BackgroundThread );
			EventService.GetEvent<ThemeChangedEvent>().Subscribe( OnThemeChanged, ThreadOption.BackgroundThread );

			// Unhandled application exceptions are also passed to a tracking handler on a
			// background thread.
			EventService.GetEvent<AppUnhandleExceptionEvent>().Subscribe( OnAppUnhandleException, ThreadOption.BackgroundThread );


			// games events
			EventService.GetEvent<GameStartedFromGMSEvent>().Subscribe( OnGameStartEvent, ThreadOption.BackgroundThread );
			// Game starts from Cortex go to their own handler, while starts and ends from GMS go
			// to OnGameStartEvent and OnGameEndEvent.
			EventService.GetEvent<GameStartedFromCortexEvent>().Subscribe( OnGameStartFormCortexEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<GameEndedFromGMSEvent>().Subscribe( OnGameEndEvent, ThreadOption.BackgroundThread );

			EventService.GetEvent<FPSRecordFinishedEvent>().Subscribe( OnFPSRecordFinished, ThreadOption.BackgroundThread );
			EventService.GetEvent<GameAddedEvent>().Subscribe( OnGameAddedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<GameAddFailedEvent>().Subscribe( OnGameAddFailedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<GameDeletedEvent>().Subscribe( OnGameDeletedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<GameSettingChangedEvent>().Subscribe( OnGameSettingChangedEvent, ThreadOption.BackgroundThread );
			// The end of a game scan is handled by OnGamesRefreshedEvent.
			EventService.GetEvent<GameScanFinishedEvent>().Subscribe( OnGamesRefreshedEvent, ThreadOption.BackgroundThread );

			// boost events
			EventService.GetEvent<BoostConfigChangedEvent>().Subscribe( OnBoostSettingsChangedEvent, ThreadOption.BackgroundThread );

			// Boost start, boost completion and restore start are separate events, so each handler
			// gets one step of a boost run.
			EventService.GetEvent<BoosterStartBoostEvent>().Subscribe( OnBoostStartEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<BoosterBoostCompletedEvent>().Subscribe( OnBoostCompletedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<BoosterStartRestoreEvent>().Subscribe( OnRestoreStartEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DefragTaskStateChangedEvent>().Subscribe( OnDefragTaskStateChangedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DefragItemAddedEvent>().Subscribe( OnDefragAddItemEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DiagnoseTaskStateChangedEvent>().Subscribe( OnDiagnoseTaskStateChangedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<TweakStartEvent>().Subscribe( OnTweakStartedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<TweakExportEvent>().Subscribe( OnTweakExportEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<TweakImportEvent>().Subscribe( OnTweakImportEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<TweakRevertToIxtelinDefaultEvent>().Subscribe( OnTweakRevertToIxtelinDefaultEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<TweakRevertToWindowsDefaultEvent>().Subscribe( OnTweakRevertToWindowsDefaultEvent, ThreadOption.BackgroundThread );

			// navigation event
			EventService.GetEvent<NavigationChangedEvent>().Subscribe( OnNavigationChangedEvent, ThreadOption.BackgroundThread );

			// deals event
			EventService.GetEvent<DealsOpenGameSourceEvent>().Subscribe( OnDealsOpenGameSourceEvent, ThreadOption.BackgroundThread );
			// The deals subscriptions cover page commands, navigation, notification clicks,
			// daily-login claims, paid-game claim steps and page errors.
			EventService.GetEvent<DealsWebPageExecuteCommandEvent>().Subscribe( OnDealsWebPageExecuteCommandEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DealsDailyLoginSystemNotificationClickedEvent>().Subscribe( OnDealsDailyLoginSysNotificationClickedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DealsDailyLoginAppNotificationClickedEvent>().Subscribe( OnDealsDailyLoginAppNotificationClickedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DealsWebPageNavigateEvent>().Subscribe( OnDealsWebPageNavigateEvent, ThreadOption.BackgroundThread );	
			EventService.GetEvent<DealsClaimedDailyLoginEvent>().Subscribe( OnDealsClaimedDailyLoginEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DealsPaidGameClaimingEvent>().Subscribe( OnDealsGameClaimingEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DealsPaidGameClaimedEvent>().Subscribe( OnDealsPaidGameClaimedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DealsPaidGameClaimFailedEvent>().Subscribe( OnDealsPaidGameClaimFailedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DealsWebPageAuthenticationFailedEvent>().Subscribe( OnDealsWebPageAuthenticationFailedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<DealsWebPageLoadErrorEvent>().Subscribe( OnDealsWebPageLoadErrorEvent, ThreadOption.BackgroundThread );

			// gamecaster events
			EventService.GetEvent<GamecasterEnabledEvent>().Subscribe( OnGamecasterEnabledEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<ImageCapturedEvent>().Subscribe( OnImageCapturedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<RecordStartedEvent>().Subscribe( OnRecordStartedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<RecordStoppedEvent>().Subscribe( OnRecordStoppedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<StreamStartedEvent>().Subscribe( OnStreamStartedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<StreamStoppedEvent>().Subscribe( OnStreamStoppedEvent, ThreadOption.BackgroundThread );
			EventService.GetEvent<ShareOnSocialEvent>().Subscribe( OnShareOnSocialEvent, ThreadOption.BackgroundThread );
			// Changes to the video card device are routed to OnSimbaStateChangedEvent.
			EventService.GetEvent<VideoCardDeviceChangedEvent>().Subscribe( OnSimbaStateChangedEvent, ThreadOption.BackgroundThread );

			// user events
			EventService.GetEvent<UserProfileChangedEvent>().Subscribe( OnUserProfileChanged, ThreadOption.BackgroundThread );

			#endregion

			// All setup above is synchronous, so an already-completed task is returned.
			return Task.FromResult<object>( null );
		}

		/// <summary>
		/// PreRelease and PreUserLogout both return null whatever canConfirm is.
		/// </summary>
		public string PreRelease( bool canConfirm )
		{
			return null;
		}

		public string PreUserLogout( bool canConfirm)
		{
			return null;
		}

		#endregion


		#region Private

		private PagePath _prePagePath;

        private IAccountService _accountService;
	    private IActivationService _activationService;
	    private IBoostService _boostService;
	    private IGamesService _gamesService;
	    private IConfigManager _gamecasterConfigManager;

		/// <summary>
		/// Because the handlers run on pool threads, a ConcurrentDictionary is used so that single
		/// add, get and remove operations need no extra lock.
		/// </summary>
		private ConcurrentDictionary<string, GameStartInfo> _gameStartRecords = new ConcurrentDictionary<string, GameStartInfo>();

		// tracking s3
		private S3AvroService _s3AvroService;
		private long _gameEditCode;
		private bool _isDebugMode;

		#region Deals Related

		private DailyLoginClaimStates _dailyLoginClaimState;
		/// <summary>
		/// Until they are assigned, the claim start times keep the DateTime default,
		/// DateTime.MinValue.
		/// </summary>
		private DateTime _dialyLoginClaimStartTime;
		
		private DateTime _paidGameClaimStartTime;
		private string _paidGameName;

		#endregion

		#endregion
	}
}
