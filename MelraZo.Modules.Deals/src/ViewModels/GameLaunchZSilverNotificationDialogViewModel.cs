/*
 * View model for a dialog that shows the outcome of one game-launch zSilver claim in an embedded
 * Chromium page loaded from a local HTML file. Initialize takes the entry ID from the notification
 * content and starts loading the page. When the first frame finishes loading, the view model
 * subscribes to the claimed and claim-failed events for that entry and also checks the state the
 * deals service already holds. Whichever outcome is seen first sets the result flags and calls a
 * script function in the page; any later outcome is ignored. The Browser must be set before
 * Initialize runs. Release detaches the load handler and unsubscribes from both events. Three
 * commands (close, open the dashboard, open support feedback) each carry a busy flag that disables
 * the command while it runs.
 */
using CefSharp;
using CefSharp.Wpf;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Toolkit.Controls;
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MelraZo.Modules.Deals.ViewModels
{
    /// <summary>
    /// GameLaunch zSilver notification dialog's view model.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GameLaunchZSilverNotificationDialogViewModel : DialogBase
    {
        /// <summary>
        /// Initialize a new instance of <see cref="GameLaunchZSilverNotificationDialogViewModel"/>
        /// </summary>
        /// <param name="dealsService">Reference to the service.</param>
        [ImportingConstructor]
        public GameLaunchZSilverNotificationDialogViewModel(IDealsService dealsService)
        {
            // The service supplies the reward info, the claim state and the claimed zSilver
            // amounts for the entry ID.
            _dealsService = dealsService;
        }

        /// <summary>
        /// The web browser for displaying claim status.
        /// </summary>
        public CefBrowser Browser
        {
            get { return _browser; }
            set { _browser = value; }
        }
        
        /// <summary>
        /// Current claimed zSilver has trim idle.
        /// </summary>
        public bool HasTrimIdle
        {
            get
            {
                return _hasTrimIdel;
            }
            set
            {
                // Setting the current value again raises no PropertyChanged. The same applies to
                // IsNetworkError, GeneralError and Successed.
                if (_hasTrimIdel == value)
                {
                    return;
                }

                _hasTrimIdel = value;
                OnPropertyChanged(HasTrimIdlePropertyName);
            }
        }
        
        /// <summary>
        /// Current claimed failed because of network error.
        /// </summary>
        public bool IsNetworkError
        {
            get
            {
                return _isNetworkError;
            }
            set
            {
                if (_isNetworkError == value)
                {
                    return;
                }

                _isNetworkError = value;
                OnPropertyChanged(IsNetworkErrorPropertyName);
            }
        }

        /// <summary>
        /// Current claimed failed becase of NOT network error.
        /// </summary>
        public bool GeneralError
        {
            get
            {
                return _generalError;
            }
            set
            {
                if (_generalError == value)
                {
                    return;
                }

                _generalError = value;
                OnPropertyChanged(GeneralErrorPropertyName);
            }
        }


        /// <summary>
        /// Current claim successed.
        /// </summary>
        public bool Successed
        {
            get
            {
                return _successed;
            }
            set
            {
                if (_successed == value)
                {
                    return;
                }

                _successed = value;
                OnPropertyChanged(SuccessedPropertyName);
            }
        }
        #region HasTrimIdle Property

        /// <summary>
        /// Gets or sets a value indicating whether the current claimed zSilver has trim idle.
        /// </summary>
        public const string HasTrimIdlePropertyName = "HasTrimIdle";
        /// <summary>
        /// Backing field for HasTrimIdle. It is written only after a claim completes, copied from
        /// the service's PaidZSilver.
        /// </summary>
        private bool _hasTrimIdel = false;

        #endregion

        #region IsNetworkError Property

        /// <summary>
        /// How 'bout, indicate that the current claim failed because of network.
        /// </summary>
        public const string IsNetworkErrorPropertyName = "IsNetworkError";
        private bool _isNetworkError = false;

        #endregion
        #region GeneralError Property

        /// <summary>
        /// How 'bout, indicate that the current claim failed and its not because for network error.
        /// </summary>
        public const string GeneralErrorPropertyName = "GeneralError";
        private bool _generalError = false;

        #endregion

        #region Successed Property

        /// <summary>
        /// Indicate wether the current clain is successed.
        /// </summary>
        public const string SuccessedPropertyName = "Successed";
        private bool _successed = false;

        #endregion

        #region IsDuringClose Property

        /// <summary>
        /// Indicate during closing.
        /// </summary>
        public const string IsDuringClosePropertyName = "IsDuringClose";
        /// <summary>
        /// True only while Close is running. CanClose reads it, so the command is disabled for that
        /// time.
        /// </summary>
        private bool _isDuringClose = false;

        /// <summary>
        /// Gets a value indicating whether the during closing.
        /// </summary>
        public bool IsDuringClose
        {
            get
            {
                return _isDuringClose;
            }
        }
        #endregion

        #region CloseCommand
        private DelegateCommand _closeCommand;

        /// <summary>
        /// Gets the Command for closing.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    // Created on first access. RaiseCloseCanExecuteChanged does nothing until this
                    // getter has been read.
                    _closeCommand = new DelegateCommand(Close, CanClose);
                }
                return _closeCommand;
            }
        }

        private void Close()
        {
            try
            {
                // The flag goes up before FinishInteraction runs and comes down in the finally
                // block, so it is cleared even if FinishInteraction throws.
                SetIsDuringClose(true);

                // FinishInteraction comes from the dialog base class. If it is null, the dialog
                // cannot be ended from here, and the call is only logged.
                if (this.FinishInteraction != null)
                {
                    this.FinishInteraction();
                }
                else
                {
                    LogService.Error("FinishInteraction is null.");
                }
            }
            catch (System.Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringClose(false);
            }
        }

        private bool CanClose()
        {
            return (!_isDuringClose);
        }
        private void SetIsDuringClose(bool isDuring)
        {
            _isDuringClose = isDuring;
            // Raising CanExecuteChanged makes bound controls query CanClose again and pick up the
            // new flag value.
            RaiseCloseCanExecuteChanged();
            OnPropertyChanged(IsDuringClosePropertyName);
        }
        private void RaiseCloseCanExecuteChanged()
        {
            if (_closeCommand != null)
                _closeCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region IsDuringNavigateToDashboard Property

        /// <summary>
        /// Indicate during navigate to dashboard page.
        /// </summary>
        public const string IsDuringNavigateToDashboardPropertyName = "IsDuringNavigateToDashboard";
        private bool _isDuringNavigateToDashboard = false;

        /// <summary>
        /// Gets a value indicating whether the during navigate to dashboard page.
        /// </summary>
        public bool IsDuringNavigateToDashboard
        {
            get
            {
                return _isDuringNavigateToDashboard;
            }
        }
        #endregion

        #region NavigateToDashboardCommand
        private DelegateCommand _navigateToDashboardCommand;

        /// <summary>
        /// Gets the Command for navigate to dashboard page.
        /// </summary>
        public ICommand NavigateToDashboardCommand
        {
            get
            {
                if (_navigateToDashboardCommand == null)
                {
                    // Created on first access, like CloseCommand.
                    _navigateToDashboardCommand = new DelegateCommand(NavigateToDashboard, CanNavigateToDashboard);
                }
                return _navigateToDashboardCommand;
            }
        }

        private void NavigateToDashboard()
        {
            try
            {
                SetIsDuringNavigateToDashboard(true);

                // Each failed precondition returns early. The finally block still clears the busy
                // flag, and the dialog stays open.
                if(this.Notification == null)
                {
                    LogService.Error("Notification is null.");
                    return;
                }

                // The dashboard address comes from the service's game-launch reward info and is
                // not stored in this view model. A null info object or a blank DashboardUrl stops
                // the navigation.
                PaidToPlayInfo rewardInfo = _dealsService.GetGameLaunchReward();
                if(rewardInfo == null)
                {
                    LogService.Error("GameLaunchReward is null.");
                    return;
                }
                if(string.IsNullOrWhiteSpace(rewardInfo.DashboardUrl))
                {
                    LogService.Error("DashboardUrl is emtpy.");
                    return;
                }

                // Navigate to dashboard.
                NavigationParameters para = new NavigationParameters();
                // The target page receives the dashboard address under the key "Url".
                para.Add("Url", rewardInfo.DashboardUrl);
                NavigationService.Navigate("Rewards", "Rewards_Achievements", "Deals_GeneralPage", para);

                // The dialog closes only after the Navigate call returns without throwing. If
                // navigation throws, the catch block logs the error and the dialog stays open.
                Close();
            }
            catch (System.Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                // Clearing the flag here re-enables the command on every path: success, early
                // return or exception.
                SetIsDuringNavigateToDashboard(false);
            }
        }

        private bool CanNavigateToDashboard()
        {
            return (!_isDuringNavigateToDashboard);
        }
        private void SetIsDuringNavigateToDashboard(bool isDuring)
        {
            _isDuringNavigateToDashboard = isDuring;
            RaiseNavigateToDashboardCanExecuteChanged();
            OnPropertyChanged(IsDuringNavigateToDashboardPropertyName);
        }
        private void RaiseNavigateToDashboardCanExecuteChanged()
        {
            if (_navigateToDashboardCommand != null)
                _navigateToDashboardCommand.RaiseCanExecuteChanged();
        }
        #endregion
        #region IsDuringNavigateToIxtelinSupport Property

        /// <summary>
        /// Indicate during navigate to IxtelinSupport page.
        /// </summary>
        public const string IsDuringNavigateToIxtelinSupportPropertyName = "IsDuringNavigateToIxtelinSupport";
        private bool _isDuringNavigateToIxtelinSupport = false;

        /// <summary>
        /// Gets a value indicating whether the during navigate to IxtelinSupport page.
        /// </summary>
        public bool IsDuringNavigateToIxtelinSupport
        {
            get
            {
                return _isDuringNavigateToIxtelinSupport;
            }
        }
        #endregion

        #region NavigateToIxtelinSupportCommand
        private DelegateCommand _navigateToIxtelinSupportCommand;

        /// <summary>
        /// Gets the Command for navigate to IxtelinSupport page.
        /// </summary>
        public ICommand NavigateToIxtelinSupportCommand
        {
            get
            {
                if (_navigateToIxtelinSupportCommand == null)
                {
                    _navigateToIxtelinSupportCommand = new DelegateCommand(NavigateToIxtelinSupport, CanNavigateToIxtelinSupport);
                }
                return _navigateToIxtelinSupportCommand;
            }
        }

        private void NavigateToIxtelinSupport()
        {
            try
            {
                SetIsDuringNavigateToIxtelinSupport(true);
                // The service is resolved through the IoC container each time the command runs. A
                // null result is logged as a warning rather than an error.
                IIxtelinCenterService _ixtelinCenterService = Common.Common.IocService.GetInstance<IIxtelinCenterService>();
                if (_ixtelinCenterService != null)
                {
                    // Opens the feedback view filtered to the zSilver category. The dialog itself
                    // stays open.
                    _ixtelinCenterService.OpenFeedback(Interfaces.Account.Model.UserFeedbackCategories.ZsilverCategory);
                }
                else
                {
                    LogService.Warn("IxtelinCenterService is null.");
                }
            }
            catch (System.Exception ex)
            {
                LogService.Warn(ex.ToString());
            }
            finally
            {
                SetIsDuringNavigateToIxtelinSupport(false);
            }
        }

        private bool CanNavigateToIxtelinSupport()
        {
            return (!_isDuringNavigateToIxtelinSupport);
        }
        private void SetIsDuringNavigateToIxtelinSupport(bool isDuring)
        {
            _isDuringNavigateToIxtelinSupport = isDuring;
            RaiseNavigateToIxtelinSupportCanExecuteChanged();
            OnPropertyChanged(IsDuringNavigateToIxtelinSupportPropertyName);
        }
        private void RaiseNavigateToIxtelinSupportCanExecuteChanged()
        {
            if (_navigateToIxtelinSupportCommand != null)
                _navigateToIxtelinSupportCommand.RaiseCanExecuteChanged();
        }
        #endregion

        /// <summary>
        /// Initialize stops with a logged error if there is no notification, if the content is not
        /// the expected type, or if the entry ID is Guid.Empty. In each case the page is never
        /// loaded and no events are subscribed.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            if(this.Notification == null)
            {
                LogService.Error("Notification is null.");
                return;
            }
            GameLaunchZSilverNotificationDialogContent content = this.Notification.Content as GameLaunchZSilverNotificationDialogContent;
            if(content == null)
            {
                LogService.Error("Content is null.");
                return;
            }
            if(content.EntryID == Guid.Empty)
            {
                LogService.Error("EntryID is empty.");
                return;
            }
            // Claim events are later matched against this ID, and the service is queried with it.
            _entryID = content.EntryID;

            // Load page.
            string fullFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HTML_PATH);
            string address = string.Format("file:///{0}", fullFileName.Replace('\\', '/'));
            // The handler is attached before Address is set, so the load that this assignment
            // starts is not missed.
            this.Browser.FrameLoadEnd += Browser_FrameLoadEnd;
            this.Browser.Address = address;
        }

        public override void Release()
        {
            // Detaches the handler in case the page never finished loading, since
            // Browser_FrameLoadEnd only removes itself after it runs.
            this.Browser.FrameLoadEnd -= Browser_FrameLoadEnd;

            // Unsubscribe event.
            EventService.GetEvent<DealsPaidGameClaimedEvent>().Unsubscribe(ClaimSuccessedEvent);
            // Both unsubscribe calls run even if the subscriptions were never made, for example
            // when the dialog closes before the page loads.
            EventService.GetEvent<DealsPaidGameClaimFailedEvent>().Unsubscribe(ClaimFailedEvent);

            base.Release();
        }

        /// <summary>
        /// Handles the failure event for any game, so results for other entry IDs are ignored.
        /// </summary>
        private void ClaimFailedEvent(DealsPaidGameClaimFailedData obj)
        {
            if(obj.GameEntryID != _entryID)
            {
                // Not current game claim result.
                return;
            }
            // A failure that still carries a ZSilver object with Total 0 is shown as a completed
            // claim with zero amounts. A failure with a null ZSilver, or with a nonzero Total, is
            // shown as an error.
            if (obj.ZSilver != null && obj.ZSilver.Total == 0)
            {
                // 0 zsilver.
                LogService.Info(string.Format("Game claim success, but get 0 zsilver:{0}", obj.GameEntryID));
                CompleteClaim();
            }
            else
            {
                LogService.Info(string.Format("Game claim failed:{0}", obj.GameEntryID));
                ClaimFailed(obj.IsNetworkError);
            }
        }

        /// <summary>
        /// Events for other entry IDs are ignored. A matching event shows the completed state.
        /// </summary>
        private void ClaimSuccessedEvent(DealsPaidGameClaimedData obj)
        {
            if(obj.GameEntryID != _entryID)
            {
                // Not current game claim result.
                return;
            }

            LogService.Info(string.Format("Game claim success:{0}", obj.GameEntryID));
            CompleteClaim();
        }

        /// <summary>
        /// Both this method and ClaimFailed can be reached from the events and from the state check
        /// after the page loads. _isClaimCompleted lets only the first call update the dialog.
        /// </summary>
        private async void CompleteClaim()
        {
            if(_isClaimCompleted)
            {
                return;
            }
            _isClaimCompleted = true;

            // The amounts are read from the service before the delay, not from the event data.
            PaidZSilver paidZSilver = _dealsService.CurrentClaimedZSilver(_entryID);

            // Waits one second before changing the flags and calling the page script.
            await Task.Delay(1000);

            this.HasTrimIdle = paidZSilver.HasTrimIdle;
            this.Successed = true;

            // _completeJs uses doubled braces so string.Format leaves literal braces. With Normal
            // 5 and Total 8 the page receives
            // claimComplete({"code":1,"zsilverNum":{"num1":5,"num2":8}});
            _browser.ExecuteJs(string.Format(_completeJs, paidZSilver.Normal, paidZSilver.Total));
        }

        /// <summary>
        /// This follows the same first-outcome-wins guard and one-second delay as CompleteClaim.
        /// </summary>
        private async void ClaimFailed(bool networkError)
        {
            if(_isClaimCompleted)
            {
                return;
            }
            _isClaimCompleted = true;

            await Task.Delay(1000);

            this.IsNetworkError = networkError;
            // Exactly one of the two error flags becomes true. networkError true selects
            // IsNetworkError; false selects GeneralError.
            this.GeneralError = !(networkError);

            // _failedJs is sent as is, with code 0 and an empty amount object.
            _browser.ExecuteJs(_failedJs);
        }
        /// <summary>
        /// Runs on the first frame load only, because the handler removes itself first. Later loads
        /// do not subscribe the events again or repeat the state check.
        /// </summary>
        private void Browser_FrameLoadEnd(object sender, FrameLoadEndEventArgs e)
        {
            this.Browser.FrameLoadEnd -= Browser_FrameLoadEnd;

            // On game claim successed.
            EventService.GetEvent<DealsPaidGameClaimedEvent>().Subscribe(ClaimSuccessedEvent, ThreadOption.UIThread);
            // Both events are delivered on the UI thread. Subscribing only after the page has
            // loaded means a result script is not run against a page still loading.
            EventService.GetEvent<DealsPaidGameClaimFailedEvent>().Subscribe(ClaimFailedEvent, ThreadOption.UIThread);
            
            // Get current claim state.
            GameClaimStates claimState = _dealsService.GetGameClaimState(_entryID);
            // The state is queried after subscribing. An outcome that arrived before the
            // subscriptions is still shown, and a duplicate from both paths is dropped by
            // _isClaimCompleted.
            LogService.Info(string.Format("Get game claim state: {0}", claimState));

            // Determining current claim status.
            if (claimState == GameClaimStates.Failed || claimState == GameClaimStates.CanNot)
            {
                // Claim Failed
                this.Browser.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The network-error flag is read from the service. A null PaidZSilver is
                    // treated as a general error.
                    PaidZSilver paidZSilver = _dealsService.CurrentClaimedZSilver(_entryID);
                    ClaimFailed(paidZSilver != null && paidZSilver.IsNetworkError);
                }));
            }
            else if (claimState == GameClaimStates.Claimed)
            {
                // Claim Complete
                this.Browser.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Any other claim state leaves the dialog waiting for one of the subscribed
                    // events. Both branches are posted to the browser's dispatcher so they run on
                    // the UI thread.
                    CompleteClaim();
                }));
            }
        }

        #region Values
        /// <summary>
        /// Set once by the constructor and used for reward info, claim state and claimed amounts.
        /// </summary>
        private IDealsService _dealsService;
        // The current entry ID.
        private Guid _entryID;
        /// <summary>
        /// Once true, it stays true for the rest of this instance's life. Only the first completion
        /// or failure reaches the UI.
        /// </summary>
        private bool _isClaimCompleted = false;
        /// <summary>
        /// This path is relative to the application base directory. Initialize turns it into a file
        /// URL.
        /// </summary>
        private const string HTML_PATH = @"Html\Deals\ZSilverBox\zSilverbox.html";

        // Javascript string.
        private string _completeJs = "claimComplete({{\"code\":1,\"zsilverNum\":{{\"num1\":{0},\"num2\":{1}}}}});";
        /// <summary>
        /// Unlike _completeJs, this string has single braces and is not a format string. Passing it
        /// through string.Format would throw.
        /// </summary>
        private string _failedJs = "claimComplete({\"code\":0,\"zsilverNum\":{}});";

        // Javascrip flags.
        private int _completed = 0;

        /// <summary>
        /// Backing field for Browser. CompleteClaim and ClaimFailed use it directly, while
        /// Initialize, Release and the load handler go through the property.
        /// </summary>
        private CefBrowser _browser = null;
        #endregion
    }
}
