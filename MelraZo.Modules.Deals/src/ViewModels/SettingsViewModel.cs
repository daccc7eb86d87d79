/*
 * Backs a settings page for the deals module. It loads the user's notification, privacy and
 * per-platform sync settings from the deals service once that service reports it is initialized,
 * and writes each setting back as it changes. Navigating to the page checks the service status: it
 * either loads at once, or subscribes to the status-changed event and, when the service has not
 * started, calls its InitializeAsync. Each setting pairs a value property with a busy flag, and
 * every change sends a full settings snapshot built from the current fields, rolling the value
 * back and showing a message if the save throws. A reinitialize command lets the user start the
 * service again. Release unsubscribes and sets a disposed flag that stops a pending load from
 * applying its results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Deals;
using MelraZo.Interfaces.Deals.Events;
using MelraZo.Interfaces.Deals.Interfaces;
using MelraZo.Interfaces.Deals.Modes;
using MelraZo.Toolkit.Interactivity;
using Ixtelin.Toolkit.Language;

namespace MelraZo.Modules.Deals.ViewModels
{
    /// <summary>
    /// The NonShared policy makes MEF create a new instance for each import, so each copy gets its
    /// own subscription, busy flags and platform view models.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SettingsViewModel : PageBase
    {
        private IDealsService _dealsService;
        private IAccountService _accountService;
        /// <summary>
        /// Set by Release and checked after each await in InitializeInner, so results that arrive
        /// after the page is released are dropped instead of written to the properties.
        /// </summary>
        private bool _isDisposed = false;

        public const string InitializationStatusPropertyName = "InitializationStatus";
        private SettingsViewModelInitializationStatuses _initializationStatus = SettingsViewModelInitializationStatuses.Initializing;

        public const string IsSubscribeNewsletterPropertyName = "IsSubscribeNewsletter";
        private bool _isSubscribeNewsletter = false;

        public const string IsSubscribeNewsletterBusyPropertyName = "IsSubscribeNewsletterBusy";
        /// <summary>
        /// Every busy flag starts true. While a flag is true the matching Set...Inner method
        /// returns at once, so the values InitializeInner assigns are not sent back to the service.
        /// InitializeInner clears each flag right after assigning its value.
        /// </summary>
        private bool _isSubscribeNewsletterBusy = true;

        public const string IsSubscribeWishlistNotificationPropertyName = "IsSubscribeWishlistNotification";
        private bool _isSubscribeWishlistNotification = false;

        public const string IsSubscribeWishlistNotificationBusyPropertyName = "IsSubscribeWishlistNotificationBusy";
        private bool _isSubscribeWishlistNotificationBusy = true;

        public const string IsSubscribeWishlistNotificationDiscountPropertyName = "IsSubscribeWishlistNotificationDiscount";
        private bool _isSubscribeWishlistNotificationDiscount = false;

        public const string IsSubscribeWishlistNotificationDiscountBusyPropertyName = "IsSubscribeWishlistNotificationDiscountBusy";
        private bool _isSubscribeWishlistNotificationDiscountBusy = true;

        public const string IsSubscribeWishlistNotificationPromotionPropertyName = "IsSubscribeWishlistNotificationPromotion";
        private bool _isSubscribeWishlistNotificationPromotion = false;

        public const string IsSubscribeWishlistNotificationPromotionBusyPropertyName = "IsSubscribeWishlistNotificationPromotionBusy";
        private bool _isSubscribeWishlistNotificationPromotionBusy = true;

        public const string IsSubscribeWishlistNotificationGameReleasedPropertyName = "IsSubscribeWishlistNotificationGameReleased";
        private bool _isSubscribeWishlistNotificationGameReleased = false;

        public const string IsSubscribeWishlistNotificationGameReleasedBusyPropertyName = "IsSubscribeWishlistNotificationGameReleasedBusy";
        private bool _isSubscribeWishlistNotificationGameReleasedBusy = true;

        public const string IsSubscribeWishlistNotificationChildrenEnabledPropertyName = "IsSubscribeWishlistNotificationChildrenEnabled";
        /// <summary>
        /// Mirrors the loaded IsSubscribeWishlistNotification value and the value left after each
        /// save of it. It is false while that save runs.
        /// </summary>
        private bool _isSubscribeWishlistNotificationChildrenEnabled = false;

        public const string IsWishlistNotificationSendInstantlyPropertyName = "IsWishlistNotificationSendInstantly";

        public const string IsWishlistNotificationNotSendInstantlyPropertyName = "IsWishlistNotificationNotSendInstantly";
        /// <summary>
        /// The two send-timing fields are kept opposite by their setters. They start as true and
        /// false, so the pair agrees before anything is loaded.
        /// </summary>
        private bool _isWishlistNotificationNotSendInstantly = false;

        public const string IsWishlistNotificationSendInstantlyBusyPropertyName = "IsWishlistNotificationSendInstantlyBusy";
        private bool _isWishlistNotificationSendInstantly = true;
        private bool _isWishlistNotificationSendInstantlyBusy = true;

        public const string WishlistPrivacyPropertyName = "WishlistPrivacy";
        /// <summary>
        /// Stays None until InitializeInner assigns the loaded value.
        /// </summary>
        private WishlistPrivacies _wishlistPrivacy = WishlistPrivacies.None;

        public const string IsWishlistPrivacyBusyPropertyName = "IsWishlistPrivacyBusy";
        private bool _isWishlistPrivacyBusy = true;

        /// <summary>
        /// The constructor fills this with a fixed set of three entries. InitializeInner matches
        /// service settings to them by Platform, and Release releases each one.
        /// </summary>
        private List<PlatformSyncViewModel> _platformSettingsList = new List<PlatformSyncViewModel>();

        public const string IsDuringReinitializeServicePropertyName = "IsDuringReinitializeService";
        /// <summary>
        /// Changed only through SetIsDuringReinitializeService, which also refreshes the command
        /// state and raises the change notification; the public property has no setter.
        /// </summary>
        private bool _isDuringReinitializeService = false;

        private DelegateCommand _reinitializeServiceCommand;

        /// <summary>
        /// The platform view models are created here rather than loaded, so the list has a fixed
        /// set and order before any service data arrives. Service settings for platforms outside
        /// this set are ignored later.
        /// </summary>
        [ImportingConstructor]
        public SettingsViewModel(IDealsService dealsService, IAccountService accountService)
        {
            _dealsService = dealsService;
            _accountService = accountService;

            _platformSettingsList.Add(new SteamSyncViewModel());
            _platformSettingsList.Add(new StandardSyncViewModel(GamePlatforms.GamersGate));
            _platformSettingsList.Add(new StandardSyncViewModel(GamePlatforms.Origin));
        }

        public SettingsViewModelInitializationStatuses InitializationStatus
        {
            get { return _initializationStatus; }
            set
            {
                if (_initializationStatus != value)
                {
                    _initializationStatus = value;
                    OnPropertyChanged(InitializationStatusPropertyName);
                }
            }
        }

        /// <summary>
        /// Like the other setting properties, the setter stores and announces the new value before
        /// saving, so bindings show it during the save. Assigning the current value does nothing
        /// and sends nothing.
        /// </summary>
        public Boolean IsSubscribeNewsletter
        {
            get { return _isSubscribeNewsletter; }
            set
            {
                if (_isSubscribeNewsletter != value)
                {
                    _isSubscribeNewsletter = value;
                    OnPropertyChanged(IsSubscribeNewsletterPropertyName);

                    // Reached for user changes and also for assignments from InitializeInner and
                    // from rollbacks. SetIsSubscribeNewsletterInner tells these apart only by the
                    // busy flag.
                    SetIsSubscribeNewsletterInner(value);
                }
            }
        }

        public Boolean IsSubscribeNewsletterBusy
        {
            get { return _isSubscribeNewsletterBusy; }
            set
            {
                if (_isSubscribeNewsletterBusy != value)
                {
                    _isSubscribeNewsletterBusy = value;
                    OnPropertyChanged(IsSubscribeNewsletterBusyPropertyName);
                }
            }
        }

        public Boolean IsSubscribeWishlistNotification
        {
            get { return _isSubscribeWishlistNotification; }
            set
            {
                if (_isSubscribeWishlistNotification != value)
                {
                    _isSubscribeWishlistNotification = value;
                    OnPropertyChanged(IsSubscribeWishlistNotificationPropertyName);

                    // The save also disables the child settings while it runs; see
                    // SetIsSubscribeWishlistNotificationInner.
                    SetIsSubscribeWishlistNotificationInner(value);
                }
            }
        }

        public Boolean IsSubscribeWishlistNotificationBusy
        {
            get { return _isSubscribeWishlistNotificationBusy; }
            set
            {
                if (_isSubscribeWishlistNotificationBusy != value)
                {
                    _isSubscribeWishlistNotificationBusy = value;
                    OnPropertyChanged(IsSubscribeWishlistNotificationBusyPropertyName);
                }
            }
        }

        public Boolean IsSubscribeWishlistNotificationDiscount
        {
            get { return _isSubscribeWishlistNotificationDiscount; }
            set
            {
                if (_isSubscribeWishlistNotificationDiscount != value)
                {
                    _isSubscribeWishlistNotificationDiscount = value;
                    OnPropertyChanged(IsSubscribeWishlistNotificationDiscountPropertyName);

                    SetIsSubscribeWishlistNotificationDiscountInner(value);
                }
            }
        }

        public Boolean IsSubscribeWishlistNotificationDiscountBusy
        {
            get { return _isSubscribeWishlistNotificationDiscountBusy; }
            set
            {
                if (_isSubscribeWishlistNotificationDiscountBusy != value)
                {
                    _isSubscribeWishlistNotificationDiscountBusy = value;
                    OnPropertyChanged(IsSubscribeWishlistNotificationDiscountBusyPropertyName);
                }
            }
        }

        public Boolean IsSubscribeWishlistNotificationPromotion
        {
            get { return _isSubscribeWishlistNotificationPromotion; }
            set
            {
                if (_isSubscribeWishlistNotificationPromotion != value)
                {
                    _isSubscribeWishlistNotificationPromotion = value;
                    OnPropertyChanged(IsSubscribeWishlistNotificationPromotionPropertyName);

                    SetIsSubscribeWishlistNotificationPromotionInner(value);
                }
            }
        }

        public Boolean IsSubscribeWishlistNotificationPromotionBusy
        {
            get { return _isSubscribeWishlistNotificationPromotionBusy; }
            set
            {
                if (_isSubscribeWishlistNotificationPromotionBusy != value)
                {
                    _isSubscribeWishlistNotificationPromotionBusy = value;
                    OnPropertyChanged(IsSubscribeWishlistNotificationPromotionBusyPropertyName);
                }
            }
        }

        public Boolean IsSubscribeWishlistNotificationGameReleased
        {
            get { return _isSubscribeWishlistNotificationGameReleased; }
            set
            {
                if (_isSubscribeWishlistNotificationGameReleased != value)
                {
                    _isSubscribeWishlistNotificationGameReleased = value;
                    OnPropertyChanged(IsSubscribeWishlistNotificationGameReleasedPropertyName);

                    SetIsSubscribeWishlistNotificationGameReleasedInner(value);
                }
            }
        }

        public Boolean IsSubscribeWishlistNotificationGameReleasedBusy
        {
            get { return _isSubscribeWishlistNotificationGameReleasedBusy; }
            set
            {
                if (_isSubscribeWishlistNotificationGameReleasedBusy != value)
                {
                    _isSubscribeWishlistNotificationGameReleasedBusy = value;
                    OnPropertyChanged(IsSubscribeWishlistNotificationGameReleasedBusyPropertyName);
                }
            }
        }

        public Boolean IsSubscribeWishlistNotificationChildrenEnabled
        {
            get { return _isSubscribeWishlistNotificationChildrenEnabled; }
            set
            {
                if (_isSubscribeWishlistNotificationChildrenEnabled != value)
                {
                    _isSubscribeWishlistNotificationChildrenEnabled = value;
                    OnPropertyChanged(IsSubscribeWishlistNotificationChildrenEnabledPropertyName);
                }
            }
        }

        /// <summary>
        /// The setters of this property and of IsWishlistNotificationNotSendInstantly call each
        /// other. The equality check ends the loop. Example: assigning false here sets the field to
        /// false, then sets the negative property to true, whose setter assigns false back here.
        /// That value is already current, so nothing more happens.
        /// </summary>
        public Boolean IsWishlistNotificationSendInstantly
        {
            get { return _isWishlistNotificationSendInstantly; }
            set
            {
                if (_isWishlistNotificationSendInstantly != value)
                {
                    _isWishlistNotificationSendInstantly = value;
                    OnPropertyChanged(IsWishlistNotificationSendInstantlyPropertyName);

                    IsWishlistNotificationNotSendInstantly = !value;

                    SetIsWishlistNotificationSendInstantlyInner(value);
                }
            }
        }

        public Boolean IsWishlistNotificationNotSendInstantly
        {
            get { return _isWishlistNotificationNotSendInstantly; }
            set
            {
                if (_isWishlistNotificationNotSendInstantly != value)
                {
                    _isWishlistNotificationNotSendInstantly = value;
                    OnPropertyChanged(IsWishlistNotificationNotSendInstantlyPropertyName);

                    // Only the positive property saves. Setting this to true sets
                    // IsWishlistNotificationSendInstantly to false, and that setter calls
                    // SetIsWishlistNotificationSendInstantlyInner(false).
                    IsWishlistNotificationSendInstantly = !value;
                }
            }
        }

        public Boolean IsWishlistNotificationSendInstantlyBusy
        {
            get { return _isWishlistNotificationSendInstantlyBusy; }
            set
            {
                if (_isWishlistNotificationSendInstantlyBusy != value)
                {
                    _isWishlistNotificationSendInstantlyBusy = value;
                    OnPropertyChanged(IsWishlistNotificationSendInstantlyBusyPropertyName);
                }
            }
        }

        /// <summary>
        /// A change is saved to the service like the other settings; a failed save restores the
        /// previous value.
        /// </summary>
        public WishlistPrivacies WishlistPrivacy
        {
            get { return _wishlistPrivacy; }
            set
            {
                if (_wishlistPrivacy != value)
                {
                    // The previous value is captured before the field changes so that
                    // SetWishlistPrivacyInner can restore it if the save fails. The boolean
                    // settings restore with !value, but an enum needs the stored old value.
                    var oldValue = _wishlistPrivacy;
                    _wishlistPrivacy = value;
                    OnPropertyChanged(WishlistPrivacyPropertyName);

                    SetWishlistPrivacyInner(value, oldValue);
                }
            }
        }

        public Boolean IsWishlistPrivacyBusy
        {
            get { return _isWishlistPrivacyBusy; }
            set
            {
                if (_isWishlistPrivacyBusy != value)
                {
                    _isWishlistPrivacyBusy = value;
                    OnPropertyChanged(IsWishlistPrivacyBusyPropertyName);
                }
            }
        }

        /// <summary>
        /// Returns the live list without change notification; only the constructor adds entries.
        /// </summary>
        public List<PlatformSyncViewModel> PlatformSettingsList
        {
            get { return _platformSettingsList; }
        }

        public Boolean IsDuringReinitializeService
        {
            get { return _isDuringReinitializeService; }
        }

        public System.Windows.Input.ICommand ReinitializeServiceCommand
        {
            get
            {
                // Created lazily on first read. RaiseReinitializeServiceCanExecuteChanged checks
                // for null because the flag can change before anything has read this property.
                if (_reinitializeServiceCommand == null)
                {
                    _reinitializeServiceCommand = new DelegateCommand(ReinitializeService, CanReinitializeService);
                }

                return _reinitializeServiceCommand;
            }
        }

        private void ReinitializeService()
        {
            try
            {
                // Setting the flag first disables the command through CanReinitializeService, so a
                // second execute during this call is refused.
                SetIsDuringReinitializeService(true);
                // InitializeDealsService is async void and catches and logs its own failures. The
                // new status reaches this page through OnDealsServiceStatusChanged, which a failed
                // load has unsubscribed.
                var evt = EventService.GetEvent<DealsServiceStatusChangedEvent>();
                // The Contains check stops a repeated reinitialize from registering the handler a
                // second time.
                if (!evt.Contains(OnDealsServiceStatusChanged))
                    evt.Subscribe(OnDealsServiceStatusChanged, ThreadOption.UIThread);
                InitializeDealsService();
            }
            catch (Exception ex)
            {
                // Reached only for synchronous failures, such as from GetEvent or Subscribe.
                // Failures from InitializeAsync are caught and logged inside
                // InitializeDealsService and never get here.
                LogService.Error(ex.ToString());

                var ntn = new Microsoft.Practices.Prism.Interactivity.InteractionRequest.Notification();
                ntn.Content = LanguageService.GetText("Deals_ReinitializeFailed");
                // Shows the localized failure text in a dialog centred on its owner, with a null
                // title argument.
                DialogService.Show((string)null, WindowStartupLocation.CenterOwner, ntn, null);
            }
            finally
            {
                // InitializeDealsService returns to this method at its first await. This finally
                // therefore clears the flag when the synchronous part of the call ends, not when
                // the service finishes initializing.
                SetIsDuringReinitializeService(false);
            }
        }

        private bool CanReinitializeService()
        {
            return !_isDuringReinitializeService;
        }

        private void SetIsDuringReinitializeService(Boolean isDuring)
        {
            // The field is set before RaiseCanExecuteChanged so that the command's re-query of
            // CanReinitializeService sees the new value.
            _isDuringReinitializeService = isDuring;
            RaiseReinitializeServiceCanExecuteChanged();
            OnPropertyChanged(IsDuringReinitializeServicePropertyName);
        }

        private void RaiseReinitializeServiceCanExecuteChanged()
        {
            if (_reinitializeServiceCommand != null)
            {
                _reinitializeServiceCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Initialized loads at once. Initializing and None (not initialized) wait for the status event. Any
        /// other status is shown as a failed initialization.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            switch (_dealsService.Status)
            {
                case DealsServiceStatuses.Initialized:
                    InitializeInner();
                    return;

                case DealsServiceStatuses.Initializing:
                case DealsServiceStatuses.None:
                    {
                        var evt = EventService.GetEvent<DealsServiceStatusChangedEvent>();
                        // The Contains check keeps a second arrival on the page without a
                        // navigate-away from adding a duplicate subscription.
                        if (!evt.Contains(OnDealsServiceStatusChanged))
                        {
                            evt.Subscribe(OnDealsServiceStatusChanged, ThreadOption.UIThread);
                        }
                    }

                    // Only None starts the service. Initializing means a start is already under
                    // way, so the page just waits for its status event.
                    if (_dealsService.Status == DealsServiceStatuses.None)
                    {
                        InitializeDealsService();
                    }
                    break;

                default:
                    // No subscription is made here. The page stays failed until
                    // ReinitializeService subscribes and starts the service again.
                    InitializationStatus = SettingsViewModelInitializationStatuses.InitializeFailed;
                    break;
            }
        }

        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);

            var evt = EventService.GetEvent<DealsServiceStatusChangedEvent>();
            // Because the handler is removed on leaving, status changes are not acted on while the
            // page is not shown. OnNavigatedTo reads the status again on return.
            evt.Unsubscribe(OnDealsServiceStatusChanged);
        }

        public override void Release()
        {
            {
                // The same unsubscribe as OnNavigatedFrom, done before the disposed flag is set
                // and the child view models are released.
                var evt = EventService.GetEvent<DealsServiceStatusChangedEvent>();
                evt.Unsubscribe(OnDealsServiceStatusChanged);
            }

            // Only InitializeInner reads this flag, once after each of its two awaits.
            _isDisposed = true;

            foreach (var x in _platformSettingsList)
            {
                if (x != null)
                {
                    x.Release();
                }
            }
        }

        /// <summary>
        /// Because this is async void, callers neither wait for it nor see its failures. Every
        /// exception, including one caused by a null settings object or list from the service, ends
        /// in InitializeFailed through the catch.
        /// </summary>
        private async void InitializeInner()
        {
            try
            {
                UserSettings userSetttings = await _dealsService.GetUserSettingsAsync();

                if (_isDisposed) return;

                // Each value is assigned while its busy flag is still true, so the setter's save
                // call returns at once; the flag is cleared right after. Swapping the two lines
                // would send every loaded value back to the service.
                IsSubscribeNewsletter = userSetttings.IsSubscribeNewsletter;
                IsSubscribeNewsletterBusy = false;

                IsSubscribeWishlistNotification = userSetttings.IsSubscribeWishlistNotification;
                IsSubscribeWishlistNotificationBusy = false;
                // The child settings start enabled only if the loaded parent subscription is on.
                IsSubscribeWishlistNotificationChildrenEnabled = userSetttings.IsSubscribeWishlistNotification;
                IsSubscribeWishlistNotificationDiscount = userSetttings.IsSubscribeWishlistNotificationDiscount;
                IsSubscribeWishlistNotificationDiscountBusy = false;
                IsSubscribeWishlistNotificationPromotion = userSetttings.IsSubscribeWishlistNotificationPromotion;
                IsSubscribeWishlistNotificationPromotionBusy = false;
                IsSubscribeWishlistNotificationGameReleased = userSetttings.IsSubscribeWishlistNotificationGameReleased;
                IsSubscribeWishlistNotificationGameReleasedBusy = false;

                IsWishlistNotificationSendInstantly = userSetttings.IsWishlistNotificationSendInstantly;
                IsWishlistNotificationSendInstantlyBusy = false;

                WishlistPrivacy = userSetttings.WishlistPrivacy;
                IsWishlistPrivacyBusy = false;

                // The user settings above are already shown and editable while this second request
                // is pending.
                List<PlatformSyncSettings> platformSyncSettingsList = await _dealsService.GetPlatformSyncSettingsAsync();

                if (_isDisposed) return;

                foreach (PlatformSyncSettings settings in platformSyncSettingsList)
                {
                    // Matched by Platform. A service entry with no matching view model is skipped,
                    // and if two entries share a platform the later one's values remain.
                    PlatformSyncViewModel vm = _platformSettingsList.FirstOrDefault(p => p.Platform == settings.Platform);
                    if (vm != null)
                    {
                        vm.IsSyncWishlist = settings.IsSyncWishlist;
                        vm.IsSyncGames = settings.IsSyncGames;
                    }
                }

                // Every view model is initialized, including any that received no entry from the
                // service.
                foreach (var x in _platformSettingsList)
                {
                    x.Initialize();
                }

                // Reached only after both loads and all Initialize calls have succeeded.
                InitializationStatus = SettingsViewModelInitializationStatuses.Initialized;
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());

                InitializationStatus = SettingsViewModelInitializationStatuses.InitializeFailed;
            }
        }

        private void OnDealsServiceStatusChanged(DealsServiceStatuses args)
        {
            if (args == DealsServiceStatuses.Initialized)
            {
                var evt = EventService.GetEvent<DealsServiceStatusChangedEvent>();
                // Unsubscribed before loading so that later Initialized events do not start
                // another load. A new subscription comes only from OnNavigatedTo or
                // ReinitializeService.
                evt.Unsubscribe(OnDealsServiceStatusChanged);

                InitializeInner();
            }
            else if (args != DealsServiceStatuses.Initializing)
            {
                // Reached for statuses other than Initialized and Initializing. The subscription
                // stays in place, so a later Initialized event still runs InitializeInner.
                InitializationStatus = SettingsViewModelInitializationStatuses.InitializeFailed;
            }
        }

        /// <summary>
        /// Returns without saving while busy: during loading, during its own pending save, and
        /// during the rollback in its catch. Example: the user turns it on and the save throws. The
        /// catch sets it to false, the setter calls here with false, and this check stops that
        /// call, so the rollback is not saved.
        /// </summary>
        private async void SetIsSubscribeNewsletterInner(Boolean value)
        {
            if (IsSubscribeNewsletterBusy) return;

            try
            {
                IsSubscribeNewsletterBusy = true;


                // Sends a full snapshot: the changed setting comes from the argument and every
                // other setting from the current fields. IsSyncLocalGames is false in every
                // request this class builds.
                UserSettings userSettings = new UserSettings
                {
                    IsSubscribeNewsletter = value,
                    IsSubscribeWishlistNotification = _isSubscribeWishlistNotification,
                    IsSubscribeWishlistNotificationDiscount = _isSubscribeWishlistNotificationDiscount,
                    IsSubscribeWishlistNotificationPromotion = _isSubscribeWishlistNotificationPromotion,
                    IsSubscribeWishlistNotificationGameReleased = _isSubscribeWishlistNotificationGameReleased,
                    IsWishlistNotificationSendInstantly = _isWishlistNotificationSendInstantly,
                    IsSyncLocalGames = false,
                    WishlistPrivacy = _wishlistPrivacy
                };

                await _dealsService.SetUserSettingsAsync(userSettings);
            }
            catch (Exception ex)
            {
                IsSubscribeNewsletter = !value;

                LogService.Error(ex.ToString());

                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                // Cleared after any rollback in the catch, so the rollback's own call into this
                // method has already been refused.
                IsSubscribeNewsletterBusy = false;
            }
        }

        private async void SetIsSubscribeWishlistNotificationInner(Boolean value)
        {
            if (IsSubscribeWishlistNotificationBusy) return;

            try
            {
                IsSubscribeWishlistNotificationBusy = true;

                // The child settings are disabled while the parent save is in flight. The finally
                // block re-enables them to match the value left after any rollback, so a failed
                // attempt to turn the parent on leaves them disabled.
                IsSubscribeWishlistNotificationChildrenEnabled = false;

                UserSettings userSettings = new UserSettings
                {
                    IsSubscribeNewsletter = _isSubscribeNewsletter,
                    IsSubscribeWishlistNotification = value,
                    IsSubscribeWishlistNotificationDiscount = _isSubscribeWishlistNotificationDiscount,
                    IsSubscribeWishlistNotificationPromotion = _isSubscribeWishlistNotificationPromotion,
                    IsSubscribeWishlistNotificationGameReleased = _isSubscribeWishlistNotificationGameReleased,
                    IsWishlistNotificationSendInstantly = _isWishlistNotificationSendInstantly,
                    IsSyncLocalGames = false,
                    WishlistPrivacy = _wishlistPrivacy
                };

                await _dealsService.SetUserSettingsAsync(userSettings);
            }
            catch (Exception ex)
            {
                IsSubscribeWishlistNotification = !value;

                LogService.Error(ex.ToString());

                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                IsSubscribeWishlistNotificationBusy = false;
                IsSubscribeWishlistNotificationChildrenEnabled = IsSubscribeWishlistNotification;
            }
        }

        private async void SetIsSubscribeWishlistNotificationDiscountInner(Boolean value)
        {
            // Each child setting also gives way to a pending parent save. A change made during
            // that save updates the field and raises the change notification, but this method
            // returns without sending it.
            if (IsSubscribeWishlistNotificationBusy) return;
            if (IsSubscribeWishlistNotificationDiscountBusy) return;

            try
            {
                IsSubscribeWishlistNotificationDiscountBusy = true;

                UserSettings userSettings = new UserSettings
                {
                    IsSubscribeNewsletter = _isSubscribeNewsletter,
                    IsSubscribeWishlistNotification = _isSubscribeWishlistNotification,
                    IsSubscribeWishlistNotificationDiscount = value,
                    IsSubscribeWishlistNotificationPromotion = _isSubscribeWishlistNotificationPromotion,
                    IsSubscribeWishlistNotificationGameReleased = _isSubscribeWishlistNotificationGameReleased,
                    IsWishlistNotificationSendInstantly = _isWishlistNotificationSendInstantly,
                    IsSyncLocalGames = false,
                    WishlistPrivacy = _wishlistPrivacy
                };

                await _dealsService.SetUserSettingsAsync(userSettings);
            }
            catch (Exception ex)
            {
                // Runs while the discount busy flag is still set, so the setter's call back into
                // this method returns without a second save.
                IsSubscribeWishlistNotificationDiscount = !value;

                LogService.Error(ex.ToString());

                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                IsSubscribeWishlistNotificationDiscountBusy = false;
            }
        }

        private async void SetIsSubscribeWishlistNotificationPromotionInner(Boolean value)
        {
            if (IsSubscribeWishlistNotificationBusy) return;
            if (IsSubscribeWishlistNotificationPromotionBusy) return;

            try
            {
                IsSubscribeWishlistNotificationPromotionBusy = true;

                UserSettings userSettings = new UserSettings
                {
                    IsSubscribeNewsletter = _isSubscribeNewsletter,
                    IsSubscribeWishlistNotification = _isSubscribeWishlistNotification,
                    IsSubscribeWishlistNotificationDiscount = _isSubscribeWishlistNotificationDiscount,
                    IsSubscribeWishlistNotificationPromotion = value,
                    IsSubscribeWishlistNotificationGameReleased = _isSubscribeWishlistNotificationGameReleased,
                    IsWishlistNotificationSendInstantly = _isWishlistNotificationSendInstantly,
                    IsSyncLocalGames = false,
                    WishlistPrivacy = _wishlistPrivacy
                };

                await _dealsService.SetUserSettingsAsync(userSettings);
            }
            catch (Exception ex)
            {
                // Same rollback pattern as the other settings: the busy flag is still set, so
                // restoring the value sends nothing.
                IsSubscribeWishlistNotificationPromotion = !value;

                LogService.Error(ex.ToString());

                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                IsSubscribeWishlistNotificationPromotionBusy = false;
            }
        }

        private async void SetIsSubscribeWishlistNotificationGameReleasedInner(Boolean value)
        {
            if (IsSubscribeWishlistNotificationBusy) return;
            if (IsSubscribeWishlistNotificationGameReleasedBusy) return;

            try
            {
                // Only the game-released flag guards this setting's own save; its siblings keep
                // separate flags, so saves of different child settings can overlap.
                IsSubscribeWishlistNotificationGameReleasedBusy = true;

                UserSettings userSettings = new UserSettings
                {
                    IsSubscribeNewsletter = _isSubscribeNewsletter,
                    IsSubscribeWishlistNotification = _isSubscribeWishlistNotification,
                    IsSubscribeWishlistNotificationDiscount = _isSubscribeWishlistNotificationDiscount,
                    IsSubscribeWishlistNotificationPromotion = _isSubscribeWishlistNotificationPromotion,
                    IsSubscribeWishlistNotificationGameReleased = value,
                    IsWishlistNotificationSendInstantly = _isWishlistNotificationSendInstantly,
                    IsSyncLocalGames = false,
                    WishlistPrivacy = _wishlistPrivacy
                };

                await _dealsService.SetUserSettingsAsync(userSettings);
            }
            catch (Exception ex)
            {
                IsSubscribeWishlistNotificationGameReleased = !value;

                LogService.Error(ex.ToString());

                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                IsSubscribeWishlistNotificationGameReleasedBusy = false;
            }
        }

        private async void SetIsWishlistNotificationSendInstantlyInner(Boolean value)
        {
            // Checks the parent busy flag like the other wishlist notification child settings.
            if (IsSubscribeWishlistNotificationBusy) return;
            if (IsWishlistNotificationSendInstantlyBusy) return;

            try
            {
                IsWishlistNotificationSendInstantlyBusy = true;

                UserSettings userSettings = new UserSettings
                {
                    IsSubscribeNewsletter = _isSubscribeNewsletter,
                    IsSubscribeWishlistNotification = _isSubscribeWishlistNotification,
                    IsSubscribeWishlistNotificationDiscount = _isSubscribeWishlistNotificationDiscount,
                    IsSubscribeWishlistNotificationPromotion = _isSubscribeWishlistNotificationPromotion,
                    IsSubscribeWishlistNotificationGameReleased = _isSubscribeWishlistNotificationGameReleased,
                    IsWishlistNotificationSendInstantly = value,
                    IsSyncLocalGames = false,
                    WishlistPrivacy = _wishlistPrivacy
                };

                await _dealsService.SetUserSettingsAsync(userSettings);
            }
            catch (Exception ex)
            {
                // Rolling back through the positive property also resets
                // IsWishlistNotificationNotSendInstantly through the paired setters.
                IsWishlistNotificationSendInstantly = !value;

                LogService.Error(ex.ToString());

                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                IsWishlistNotificationSendInstantlyBusy = false;
            }
        }

        private async void SetWishlistPrivacyInner(WishlistPrivacies value, WishlistPrivacies oldValue)
        {
            if (IsWishlistPrivacyBusy) return;

            try
            {
                IsWishlistPrivacyBusy = true;

                UserSettings userSettings = new UserSettings
                {
                    IsSubscribeNewsletter = _isSubscribeNewsletter,
                    IsSubscribeWishlistNotification = _isSubscribeWishlistNotification,
                    IsSubscribeWishlistNotificationDiscount = _isSubscribeWishlistNotificationDiscount,
                    IsSubscribeWishlistNotificationPromotion = _isSubscribeWishlistNotificationPromotion,
                    IsSubscribeWishlistNotificationGameReleased = _isSubscribeWishlistNotificationGameReleased,
                    IsWishlistNotificationSendInstantly = _isWishlistNotificationSendInstantly,
                    IsSyncLocalGames = false,
                    WishlistPrivacy = value
                };

                await _dealsService.SetUserSettingsAsync(userSettings);
            }
            catch (Exception ex)
            {
                // Restores the captured old value. The setter then calls back here with the
                // arguments swapped, and the busy check stops that call.
                WishlistPrivacy = oldValue;

                LogService.Error(ex.ToString());

                MelraZoMessageBox.Show(LanguageService.GetText("FailedAndTryAgain"));
            }
            finally
            {
                IsWishlistPrivacyBusy = false;
            }
        }

        /// <summary>
        /// The caller resumes at the first await, and a failure here is only logged. The page
        /// learns the outcome only through the status-changed subscription that each caller makes
        /// before calling this.
        /// </summary>
        private async void InitializeDealsService()
        {
            try
            {
                await _dealsService.InitializeAsync();
            }
            catch (Exception ex)
            {
                LogService.Error(ex.ToString());
            }
        }
    }
}
