using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using Ixtelin.Language;
using Ixtelin.Toolkit.Language;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Toolkit.Interactivity;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using MelraZo.Common.Common;

namespace MelraZo.ViewModels
{
    /// <summary>
    /// With a non-shared creation policy, every import gets a fresh instance with its own language
    /// list and command objects.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SettingsAboutViewModel : PageBase
    {
        //------------------------------------------------------------------------------
        [ImportingConstructor]
        public SettingsAboutViewModel(IActivationService activationService, IIxtelinCenterService ixtelinCenterService)
        {
            _activationService = activationService;
            _ixtelinCenterService = ixtelinCenterService;

            // Each item's value is a tag that is compared with the service's CurrentLanguageTag
            // and passed to SetLanguageTag; its text is shown as written. The add order is the
            // display order.
            _languages.Add(new SettingsAboutLanguageItem("en", "English"));
            _languages.Add(new SettingsAboutLanguageItem("de", "Deutsch"));
            _languages.Add(new SettingsAboutLanguageItem("es", "Español"));
            _languages.Add(new SettingsAboutLanguageItem("fr", "Français"));
            _languages.Add(new SettingsAboutLanguageItem("ja", "日本語"));
            _languages.Add(new SettingsAboutLanguageItem("ko", "한국어"));
            _languages.Add(new SettingsAboutLanguageItem("pt", "Português [Br]"));
            _languages.Add(new SettingsAboutLanguageItem("ru", "Pусский"));
            _languages.Add(new SettingsAboutLanguageItem("zh-cht", "中文 (繁體)"));
            _languages.Add(new SettingsAboutLanguageItem("zh-cn", "中文 (简体)"));

            var currentLangauge = LanguageService.Resource.CurrentLanguageTag;
            // Writes the backing field rather than the property, so the initial pick neither
            // raises PropertyChanged nor calls SetLangaugeInner. If the current tag is not one of
            // these ten values, no item starts selected.
            _selectedLanguage = _languages.FirstOrDefault(p => p.Value == currentLangauge);
        }

        //------------------------------------------------------------------------------
        private IIxtelinCenterService _ixtelinCenterService;
        private IActivationService _activationService;

        //------------------------------------------------------------------------------
        public const string VersionPropertyName = "Version";
        /// <summary>
        /// Holds the full four-part version string set by Initialize.
        /// </summary>
        private string _versioin;
        /// <summary>
        /// Sets and gets the Version property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Version
        {
            get { return _versioin; }
            set
            {
                if (_versioin == value)
                {
                    return;
                }

                _versioin = value;
                OnPropertyChanged(VersionPropertyName);
            }
        }

        //------------------------------------------------------------------------------
        public const string CopyRightPropertyName = "CopyRight";
        private string _copyRight;
        /// <summary>
        /// Sets and gets the Copyright property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CopyRight
        {
            get { return _copyRight; }
            set
            {
                if (_copyRight == value)
                {
                    return;
                }

                _copyRight = value;
                OnPropertyChanged(CopyRightPropertyName);
            }
        }

        //------------------------------------------------------------------------------
        public const string LanguagesPropertyName = "Languages";
        private ObservableCollection<SettingsAboutLanguageItem> _languages = new ObservableCollection<SettingsAboutLanguageItem>();
        /// <summary>
        /// Gets the Languages property.
        /// </summary>
        public ObservableCollection<SettingsAboutLanguageItem> Languages
        {
            get { return _languages; }
        }

        public const string SelectedLanguagePropertyName = "SelectedLanguage";
        private SettingsAboutLanguageItem _selectedLanguage;
        /// <summary>
        /// Sets and gets the SelectedLanguage property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public SettingsAboutLanguageItem SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                // Picking the already selected item does nothing, so the language service is not
                // called again.
                if (_selectedLanguage == value)
                {
                    return;
                }

                _selectedLanguage = value;
                OnPropertyChanged(SelectedLanguagePropertyName);

                // The field is updated before the language is applied. That order lets a
                // LanguageChanged event raised during the call find the selection already
                // matching.
                SetLangaugeInner(value);
            }
        }

        //------------------------------------------------------------------------------
        public const string IsProPropertyName = "IsPro";
        private bool _isPro;
        /// <summary>
        /// Sets and gets the IsPro property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsPro
        {
            get { return _isPro; }
            // The activation properties have private setters and are written only by Initialize
            // from the activation data.
            private set
            {
                if (_isPro == value)
                {
                    return;
                }

                _isPro = value;
                OnPropertyChanged(IsProPropertyName);
            }
        }

        public const string ExpiredTimePropertyName = "ExpiredTime";
        /// <summary>
        /// Stays at the default DateTime when no activation data was obtained.
        /// </summary>
        private DateTime _expiredTime;
        /// <summary>
        /// Sets and gets the ExpiredTime property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public DateTime ExpiredTime
        {
            get { return _expiredTime; }
            private set
            {
                if (_expiredTime == value)
                {
                    return;
                }

                _expiredTime = value;
                OnPropertyChanged(ExpiredTimePropertyName);
            }
        }

        public const string IsProSuspendedPropertyName = "IsProSuspended";
        private bool _isProSuspended;
        /// <summary>
        /// Sets and gets the IsProSuspended property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsProSuspended
        {
            get { return _isProSuspended; }
            private set
            {
                if (_isProSuspended == value)
                {
                    return;
                }

                _isProSuspended = value;
                OnPropertyChanged(IsProSuspendedPropertyName);
            }
        }

        public const string ProPeriodPropertyName = "ProPeriod";
        /// <summary>
        /// Stays at zero when no activation data was obtained.
        /// </summary>
        private TimeSpan _proPeriod;
        /// <summary>
        /// Sets and gets the ProPeriod property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public TimeSpan ProPeriod
        {
            get { return _proPeriod; }
            private set
            {
                if (_proPeriod == value)
                {
                    return;
                }

                _proPeriod = value;
                OnPropertyChanged(ProPeriodPropertyName);
            }
        }

        //------------------------------------------------------------------------------
        public const string IsDuringOpenLicenseTermsPropertyName = "IsDuringOpenLicenseTerms";
        /// <summary>
        /// Read-only to bindings; only SetIsDuringOpenLicenseTerms changes it, and that method
        /// raises PropertyChanged itself.
        /// </summary>
        private bool _isDuringOpenLicenseTerms;
        /// <summary>
        /// Gets the IsDuringOpenLicenseTerms property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsDuringOpenLicenseTerms
        {
            get { return _isDuringOpenLicenseTerms; }
        }

        private DelegateCommand _openLicenseTermsCommand;
        public ICommand OpenLicenseTermsCommand
        {
            get
            {
                // The command is created on first access. Until then the field is null, which is
                // why the raise helper checks for null.
                if (_openLicenseTermsCommand == null)
                {
                    // Can-execute reads the busy flag, so the command is disabled for as long as
                    // OpenLicenseTerms holds it true.
                    _openLicenseTermsCommand = new DelegateCommand(() => OpenLicenseTerms(), () => CanOpenLicenseTerms());
                }
                return _openLicenseTermsCommand;
            }
        }

        private void OpenLicenseTerms()
        {
            try
            {
                // The flag goes up before the document is started. Process.Start returns once the
                // handler has been launched, so the flag is true only during this synchronous
                // call.
                SetIsDuringOpenLicenseTerms(true);

                Process.Start("http://assets.vendorsite.example/downloads/software/EndUserLicenseAgreement.pdf");
            }
            catch(Exception ex)
            {
                // Any exception from starting the document is logged and not rethrown, so a failed
                // open leaves the page usable.
                LogService.Error(ex.ToString());
            }
            finally
            {
                // Clearing the flag in finally re-enables the command whether the start succeeded
                // or failed.
                SetIsDuringOpenLicenseTerms(false);
            }
        }

        private bool CanOpenLicenseTerms()
        {
            return !_isDuringOpenLicenseTerms;
        }

        private void SetIsDuringOpenLicenseTerms(bool isDuring)
        {
            // The field is written first, so that CanOpenLicenseTerms, queried in response to
            // CanExecuteChanged, reads the new value. The property notification follows.
            _isDuringOpenLicenseTerms = isDuring;

            RaiseOpenLicenseTermsCanExecuteChanged();
            OnPropertyChanged(IsDuringOpenLicenseTermsPropertyName);
        }

        private void RaiseOpenLicenseTermsCanExecuteChanged()
        {
            // Null when the command was never requested, in which case no binding needs telling.
            if (_openLicenseTermsCommand != null)
            {
                _openLicenseTermsCommand.RaiseCanExecuteChanged();
            }
        }

        //------------------------------------------------------------------------------
        public const string IsDuringOpenOpenSourceSoftwareNoticePropertyName = "IsDuringOpenOpenSourceSoftwareNotice";
        /// <summary>
        /// Same busy-flag arrangement as the license terms command, for the open-source notice
        /// document.
        /// </summary>
        private bool _isDuringOpenOpenSourceSoftwareNotice;
        /// <summary>
        /// Gets the IsDuringOpenOpenSourceSoftwareNotice property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsDuringOpenOpenSourceSoftwareNotice
        {
            get { return _isDuringOpenOpenSourceSoftwareNotice; }
        }

        private DelegateCommand _openOpenSourceSoftwareNoticeCommand;
        public ICommand OpenOpenSourceSoftwareNoticeCommand
        {
            get
            {
                if (_openOpenSourceSoftwareNoticeCommand == null)
                {
                    _openOpenSourceSoftwareNoticeCommand = new DelegateCommand(() => OpenOpenSourceSoftwareNotice(), () => CanOpenOpenSourceSoftwareNotice());
                }
                return _openOpenSourceSoftwareNoticeCommand;
            }
        }

        private void OpenOpenSourceSoftwareNotice()
        {
            try
            {
                // Same sequence as OpenLicenseTerms: raise the flag, start the fixed address, log
                // any failure, clear the flag in finally.
                SetIsDuringOpenOpenSourceSoftwareNotice(true);

                Process.Start("http://support.vendor.example/cortex-open-source-software-notices-v8");
            }
            catch(Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringOpenOpenSourceSoftwareNotice(false);
            }
        }

        private bool CanOpenOpenSourceSoftwareNotice()
        {
            return !_isDuringOpenOpenSourceSoftwareNotice;
        }

        private void SetIsDuringOpenOpenSourceSoftwareNotice(bool isDuring)
        {
            _isDuringOpenOpenSourceSoftwareNotice = isDuring;

            RaiseOpenOpenSourceSoftwareNoticeCanExecuteChanged();
            OnPropertyChanged(IsDuringOpenOpenSourceSoftwareNoticePropertyName);
        }

        private void RaiseOpenOpenSourceSoftwareNoticeCanExecuteChanged()
        {
            if (_openOpenSourceSoftwareNoticeCommand != null)
            {
                _openOpenSourceSoftwareNoticeCommand.RaiseCanExecuteChanged();
            }
        }

        //------------------------------------------------------------------------------
        public const string IsDuringOpenTermsOfServicePropertyName = "IsDuringOpenTermsOfService";
        /// <summary>
        /// Busy flag for the terms-of-service command; like the others it is changed only through
        /// its Set method.
        /// </summary>
        private bool _isDuringOpenTermsOfService;
        /// <summary>
        /// Gets the IsDuringOpenTermsOfService property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsDuringOpenTermsOfService
        {
            get { return _isDuringOpenTermsOfService; }
        }

        private DelegateCommand _openTermsOfServiceCommand;
        public ICommand OpenTermsOfServiceCommand
        {
            get
            {
                if (_openTermsOfServiceCommand == null)
                {
                    _openTermsOfServiceCommand = new DelegateCommand(() => OpenTermsOfService(), () => CanOpenTermsOfService());
                }
                return _openTermsOfServiceCommand;
            }
        }

        private void OpenTermsOfService()
        {
            try
            {
                // Same sequence as OpenLicenseTerms, with a different fixed address.
                SetIsDuringOpenTermsOfService(true);

                Process.Start("http://www.vendor.example/terms-of-service");
            }
            catch(Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringOpenTermsOfService(false);
            }
        }

        private bool CanOpenTermsOfService()
        {
            return !_isDuringOpenTermsOfService;
        }

        private void SetIsDuringOpenTermsOfService(bool isDuring)
        {
            _isDuringOpenTermsOfService = isDuring;

            RaiseOpenTermsOfServiceCanExecuteChanged();
            OnPropertyChanged(IsDuringOpenTermsOfServicePropertyName);
        }

        private void RaiseOpenTermsOfServiceCanExecuteChanged()
        {
            if (_openTermsOfServiceCommand != null)
            {
                _openTermsOfServiceCommand.RaiseCanExecuteChanged();
            }
        }

        //------------------------------------------------------------------------------
        public const string IsDuringOpenPrivacyPolicyPropertyName = "IsDuringOpenPrivacyPolicy";
        /// <summary>
        /// Busy flag for the privacy-policy command, exposed read-only for binding.
        /// </summary>
        private bool _isDuringOpenPrivacyPolicy;
        /// <summary>
        /// Gets the IsDuringOpenPrivacyPolicy property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsDuringOpenPrivacyPolicy
        {
            get { return _isDuringOpenPrivacyPolicy; }
        }

        private DelegateCommand _openPrivacyPolicyCommand;
        public ICommand OpenPrivacyPolicyCommand
        {
            get
            {
                if (_openPrivacyPolicyCommand == null)
                {
                    _openPrivacyPolicyCommand = new DelegateCommand(() => OpenPrivacyPolicy(), () => CanOpenPrivacyPolicy());
                }
                return _openPrivacyPolicyCommand;
            }
        }

        private void OpenPrivacyPolicy()
        {
            try
            {
                // Same sequence as OpenLicenseTerms, with a different fixed address.
                SetIsDuringOpenPrivacyPolicy(true);

                Process.Start("http://www.vendor.example/privacy-policy");
            }
            catch(Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringOpenPrivacyPolicy(false);
            }
        }

        private bool CanOpenPrivacyPolicy()
        {
            return !_isDuringOpenPrivacyPolicy;
        }

        private void SetIsDuringOpenPrivacyPolicy(bool isDuring)
        {
            _isDuringOpenPrivacyPolicy = isDuring;

            RaiseOpenPrivacyPolicyCanExecuteChanged();
            OnPropertyChanged(IsDuringOpenPrivacyPolicyPropertyName);
        }

        private void RaiseOpenPrivacyPolicyCanExecuteChanged()
        {
            if (_openPrivacyPolicyCommand != null)
            {
                _openPrivacyPolicyCommand.RaiseCanExecuteChanged();
            }
        }

        //------------------------------------------------------------------------------
        public const string IsDuringCheckForUpdatePropertyName = "IsDuringCheckForUpdate";
        /// <summary>
        /// Busy flag for the update check. Unlike the document commands, it stays true across an
        /// await.
        /// </summary>
        private bool _isDuringCheckForUpdate;
        /// <summary>
        /// Gets the IsDuringCheckForUpdate property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsDuringCheckForUpdate
        {
            get { return _isDuringCheckForUpdate; }
        }

        private DelegateCommand _checkForUpdateCommand;
        public ICommand CheckForUpdateCommand
        {
            get
            {
                if (_checkForUpdateCommand == null)
                {
                    _checkForUpdateCommand = new DelegateCommand(() => CheckForUpdate(), () => CanCheckForUpdate());
                }
                return _checkForUpdateCommand;
            }
        }

        /// <summary>
        /// Being async void, this method cannot pass exceptions to its caller, so the catch block
        /// below is the only place a failure from the awaited call is handled. The command invoker
        /// regains control at the await.
        /// </summary>
        private async void CheckForUpdate()
        {
            try
            {
                SetIsDuringCheckForUpdate(true);

                // The flag is cleared only after the awaited OpenIxtelinCenter finishes or fails,
                // not when it starts.
                await _ixtelinCenterService.OpenIxtelinCenter(IxtelinCenterPageNames.Updates);
            }
            catch(Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                SetIsDuringCheckForUpdate(false);
            }
        }

        /// <summary>
        /// While the awaited call is pending, this returns false, so repeated clicks cannot start a
        /// second request.
        /// </summary>
        private bool CanCheckForUpdate()
        {
            return !_isDuringCheckForUpdate;
        }

        private void SetIsDuringCheckForUpdate(bool isDuring)
        {
            _isDuringCheckForUpdate = isDuring;

            RaiseCheckForUpdateCanExecuteChanged();
            OnPropertyChanged(IsDuringCheckForUpdatePropertyName);
        }

        private void RaiseCheckForUpdateCanExecuteChanged()
        {
            if (_checkForUpdateCommand != null)
            {
                _checkForUpdateCommand.RaiseCanExecuteChanged();
            }
        }

        //------------------------------------------------------------------------------
        public const string IsDuringOpenPurchaseLicensePropertyName = "IsDuringOpenPurchaseLicense";
        /// <summary>
        /// Busy flag for the purchase command, changed only by SetIsDuringOpenPurchaseLicense.
        /// </summary>
        private bool _isDuringOpenPurchaseLicense;
        /// <summary>
        /// Gets the IsDuringOpenPurchaseLicense property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsDuringOpenPurchaseLicense
        {
            get { return _isDuringOpenPurchaseLicense; }
        }

        private DelegateCommand _openPurchaseLicenseCommand;
        public ICommand OpenPurchaseLicenseCommand
        {
            get
            {
                if (_openPurchaseLicenseCommand == null)
                {
                    _openPurchaseLicenseCommand = new DelegateCommand(() => OpenPurchaseLicense(), () => CanOpenPurchaseLicense());
                }
                return _openPurchaseLicenseCommand;
            }
        }

        private void OpenPurchaseLicense()
        {
            try
            {
                SetIsDuringOpenPurchaseLicense(true);

                // The title joins two localized texts with no separator; texts "A" and "B" give
                // "AB".
                var notification = new Notification { Title = string.Format("{0}{1}", LanguageService.GetText("Gamecaster_CortexGamecasterEx"), LanguageService.GetText("Gamecaster_GameCastPro")) };
                // Shows the dialog named "Gamecaster_BuyPro", centered on its owner, passing the
                // notification built above.
                DialogService.Show("Gamecaster_BuyPro", WindowStartupLocation.CenterOwner, notification);
            }
            catch(Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                // The flag is cleared in finally whether the dialog call returned normally or
                // threw.
                SetIsDuringOpenPurchaseLicense(false);
            }
        }

        private bool CanOpenPurchaseLicense()
        {
            return !_isDuringOpenPurchaseLicense;
        }

        private void SetIsDuringOpenPurchaseLicense(bool isDuring)
        {
            _isDuringOpenPurchaseLicense = isDuring;

            RaiseOpenPurchaseLicenseCanExecuteChanged();
            OnPropertyChanged(IsDuringOpenPurchaseLicensePropertyName);
        }

        private void RaiseOpenPurchaseLicenseCanExecuteChanged()
        {
            if (_openPurchaseLicenseCommand != null)
            {
                _openPurchaseLicenseCommand.RaiseCanExecuteChanged();
            }
        }

        //------------------------------------------------------------------------------
        public const string IsDuringOpenUserGuidePropertyName = "IsDuringOpenUserGuide";
        /// <summary>
        /// Busy flag for the user-guide command, exposed read-only for binding.
        /// </summary>
        private bool _isDuringOpenUserGuide;
        /// <summary>
        /// Gets the IsDuringOpenUserGuide property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsDuringOpenUserGuide
        {
            get { return _isDuringOpenUserGuide; }
        }

        private DelegateCommand _openUserGuideCommand;
        public ICommand OpenUserGuideCommand
        {
            get
            {
                if (_openUserGuideCommand == null)
                {
                    _openUserGuideCommand = new DelegateCommand(() => OpenUserGuide(), () => CanOpenUserGuide());
                }
                return _openUserGuideCommand;
            }
        }

        private void OpenUserGuide()
        {
            try
            {
                SetIsDuringOpenUserGuide(true);

                var lang = LanguageService.Resource.CurrentLanguageTag;
                string userGuideLang;
                // Maps the current tag to a three-letter code used in the guide's file name. The
                // cases cover the same ten tags as the language list; any other tag, including
                // null, falls to the default "ENG".
                switch (lang)
                {
                    case "de":
                        userGuideLang = "GER"; break;

                    case "en":
                        userGuideLang = "ENG"; break;

                    case "es":
                        userGuideLang = "SPN"; break;

                    case "fr":
                        userGuideLang = "FRN"; break;

                    case "ja":
                        userGuideLang = "JPN"; break;

                    case "ko":
                        userGuideLang = "KOR"; break;

                    case "pt":
                        userGuideLang = "POB"; break;

                    case "ru":
                        userGuideLang = "RUS"; break;

                    case "zh-cn":
                        userGuideLang = "CHS"; break;

                    case "zh-cht":
                        userGuideLang = "CHT"; break;

                    default:
                        userGuideLang = "ENG"; break;
                }

                var version = Assembly.GetEntryAssembly().GetName().Version;
                System.Diagnostics.Process.Start(string.Format("http://dl.vendorsite.example/master-guides/Cortex/v{0}.{1}/CortexOMG-{2}.pdf", version.Major, version.Minor, userGuideLang));
            }
            catch(Exception ex)
            {
                LogService.Error(ex.ToString());
            }
            finally
            {
                // Cleared in finally, so a failed version lookup or start still re-enables the
                // command.
                SetIsDuringOpenUserGuide(false);
            }
        }

        private bool CanOpenUserGuide()
        {
            return !_isDuringOpenUserGuide;
        }

        private void SetIsDuringOpenUserGuide(bool isDuring)
        {
            _isDuringOpenUserGuide = isDuring;

            RaiseOpenUserGuideCanExecuteChanged();
            OnPropertyChanged(IsDuringOpenUserGuidePropertyName);
        }

        private void RaiseOpenUserGuideCanExecuteChanged()
        {
            if (_openUserGuideCommand != null)
            {
                _openUserGuideCommand.RaiseCanExecuteChanged();
            }
        }

        //------------------------------------------------------------------------------
        public async override void Initialize()
        {
            // The base class is initialized before this page fills its own fields.
            base.Initialize();

            var asm = Assembly.GetEntryAssembly();
            var copyRightAtt = System.Reflection.CustomAttributeExtensions.GetCustomAttribute(asm, typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;
            Version = asm.GetName().Version.ToString();
            CopyRight = (copyRightAtt.Copyright ?? string.Empty).Replace("Copyright", string.Empty).Trim();

            // Hooked before the await, so a language change made while the activation request is
            // pending is still seen. Release removes the handler.
            LanguageService.Resource.LanguageChanged += Resource_LanguageChanged;

            // Stays null if the request fails. The activation properties then keep their defaults:
            // false, the default DateTime and a zero TimeSpan.
            ActivationData activationInfo = null;
            try
            {
                // Initialize is async void, so its caller does not wait. The activation properties
                // are filled only when this task completes.
                activationInfo = await _activationService.GetActivationInfoAsync();
            }
            catch(Exception ex)
            {
                LogService.Error(string.Format("GetActivationInfoAsync failed.\r\n{0}", ex));
            }

            // Each private setter raises PropertyChanged only for a value that actually changed.
            if (activationInfo != null)
            {
                IsPro = activationInfo.IsPro;
                ExpiredTime = activationInfo.ExpiredDate;
                IsProSuspended = activationInfo.IsProSuspended;
                ProPeriod = activationInfo.ActivePeriod;
            }
        }

        public override void Release()
        {
            // Unhooked before the base release; while hooked, the language service's event keeps a
            // reference to this instance.
            LanguageService.Resource.LanguageChanged -= Resource_LanguageChanged;

            base.Release();
        }

        private void SetLangaugeInner(SettingsAboutLanguageItem item)
        {
            // A null item arrives when the selection is cleared, or when Resource_LanguageChanged
            // sets a tag that is not in the list.
            if (item == null)
            {
                LogService.Error("item is null.");

                return;
            }

            // An item equal to the active tag is skipped and logged, not applied again.
            if (item.Value == LanguageService.Resource.CurrentLanguageTag) // If current languagetag is same as selected one.
            {
                LogService.Error(string.Format("Current language tag is same as selected one: tag={0}", item.Value));

                return;
            }

            LogService.Info(string.Format("User set language: lang={0}", item.Value));

            // The new tag goes to the language service. If the service raises LanguageChanged as a
            // result, Resource_LanguageChanged returns early because the field already holds this
            // item.
            LanguageService.SetLanguageTag(item.Value);
        }

        private void Resource_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            // No change is needed when the selection already matches the new tag. This is the path
            // taken after a change that started from this page.
            if (_selectedLanguage != null && _selectedLanguage.Value == e.LanguageTag)
            {
                return;
            }

            // Assigning through the property raises PropertyChanged so the view follows changes
            // made elsewhere. A tag not in the list yields null, which SetLangaugeInner logs as an
            // error.
            SelectedLanguage = _languages.FirstOrDefault(p => p.Value == e.LanguageTag);
        }
    }
}
