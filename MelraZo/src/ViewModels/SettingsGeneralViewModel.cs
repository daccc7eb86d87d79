/*
 * Backs the general settings page: auto-start and auto-hide switches saved to AppConfig, a fixed
 * list of interface languages, and a pair of light/dark theme flags. The constructor fills the
 * language list, picks the entry matching the current language tag, and sets one theme flag from
 * the app's current theme. Initialize loads auto-start and auto-hide from AppConfig and subscribes
 * to the language service's LanguageChanged and to ThemeChangedEvent; Release removes both and
 * publishes SettingsGeneralChangedEvent. Setting a theme flag to true runs SetThemeInner, which
 * applies and saves the theme, debounces a layout refresh and forwards the theme to the account
 * service. Theme changes made elsewhere update the flags directly through OnThemeChanged without
 * repeating that work.
 */
using System;
using MelraZo.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Toolkit.Interactivity;
using MelraZo.Interfaces.Account;
using Ixtelin.Language;
using Ixtelin.Toolkit.Language;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace MelraZo.ViewModels
{
    /// <summary>
    /// view model for SettingsGeneralPage of SettingsView
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SettingsGeneralViewModel : PageBase
    {
        /// <summary>
        /// update layout code
        /// </summary>
        private Int64 _updateLayoutCode;

        /// <summary>
		/// The <see cref="IsAutoStart" /> property's name.
		/// </summary>
		public const string IsAutoStartPropertyName = "IsAutoStart";

		/// <summary>
		/// Loaded from AppConfig in Initialize, not in the constructor, so it reads false until
		/// Initialize runs.
		/// </summary>
		private bool _isAutoStart;

        /// <summary>
        /// Sets and gets the IsAutoStart property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsAutoStart
        {
            get
            {
                return _isAutoStart;
            }

            set
            {
                // An unchanged value neither notifies nor writes the config file.
                if (_isAutoStart == value)
                {
                    return;
                }

                _isAutoStart = value;
                OnPropertyChanged(IsAutoStartPropertyName);

                // Auto-hide follows auto-start, e.g. turning auto-start on also turns auto-hide
                // on. It is written to the field so IsAutoHide's setter does not save a second
                // time.
                _isAutoHide = value;
                OnPropertyChanged(IsAutoHidePropertyName);

                try
                {
                    // Both values go out in one Save(true). If saving throws, the properties keep
                    // their new values and the error is only logged.
                    AppConfig appConfig = AppConfig.Instance;
                    appConfig.IsAutoStart = value;
                    appConfig.IsAutoHide = value;
                    appConfig.Save(true);
                }
                catch (Exception ex)
                {
                    LogService.Error(ex.ToString(), IsAutoStartPropertyName);
                }
            }
        }

        /// <summary>
        /// The <see cref="IsAutoHide" /> property's name.
        /// </summary>
        public const string IsAutoHidePropertyName = "IsAutoHide";

        private bool _isAutoHide = false;

        /// <summary>
        /// Sets and gets the IsAutoHide property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsAutoHide
        {
            get
            {
                return _isAutoHide;
            }

            set
            {
                if (_isAutoHide == value)
                {
                    return;
                }

                _isAutoHide = value;
                OnPropertyChanged(IsAutoHidePropertyName);

                // Saves only auto-hide; auto-start is left as it is.
                try
                {
                    AppConfig appConfig = AppConfig.Instance;
                    appConfig.IsAutoHide = value;
                    appConfig.Save(true);
                }
                catch (Exception ex)
                {
                    LogService.Error(ex.ToString(), IsAutoHidePropertyName);
                }
            }
        }

        #region Language
        /// <summary>
        /// The <see cref="Languages" /> property's name.
        /// </summary>
        public const string LanguagesPropertyName = "Languages";

        /// <summary>
        /// Filled once in the constructor; each item's Value is a language tag compared against
        /// LanguageService's current tag.
        /// </summary>
        private ObservableCollection<SettingsAboutLanguageItem> _languages = new ObservableCollection<SettingsAboutLanguageItem>();

        /// <summary>
        /// Gets the Languages property.
        /// </summary>
        public ObservableCollection<SettingsAboutLanguageItem> Languages
        {
            get
            {
                return _languages;
            }
        }


        /// <summary>
        /// The <see cref="SelectedLanguage" /> property's name.
        /// </summary>
        public const string SelectedLanguagePropertyName = "SelectedLanguage";

        private SettingsAboutLanguageItem _selectedLanguage;

        /// <summary>
        /// Sets and gets the SelectedLanguage property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public SettingsAboutLanguageItem SelectedLanguage
        {
            get
            {
                return _selectedLanguage;
            }

            set
            {
                // Only the same instance counts as unchanged; items all come from _languages, so
                // each tag has one instance.
                if (ReferenceEquals(_selectedLanguage, value))
                {
                    return;
                }

                _selectedLanguage = value;
                OnPropertyChanged(SelectedLanguagePropertyName);

                // Runs after notifying; a null item or the tag already in use is logged and
                // ignored by SetLangaugeInner.
                SetLangaugeInner(value);
            }
        }
        #endregion Language

        #region Theme
        /// <summary>
        /// The <see cref="IsLightTheme" /> property's name.
        /// </summary>
        public const string IsLightThemePropertyName = "IsLightTheme";

        /// <summary>
        /// The constructor and OnThemeChanged set exactly one of the two theme flags; each setter
        /// changes only its own flag.
        /// </summary>
        private bool _isLightTheme;

        /// <summary>
        /// Sets and gets the IsLightTheme property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsLightTheme
        {
            get
            {
                return _isLightTheme;
            }

            set
            {
                if (_isLightTheme == value)
                {
                    return;
                }

                _isLightTheme = value;
                OnPropertyChanged(IsLightThemePropertyName);

                // A false value only updates the flag; switching themes happens when the other
                // flag is set to true.
                if (value)
                {
                    SetThemeInner(ThemeNames.Light);
                }
            }
        }


        /// <summary>
        /// The <see cref="IsDarkTheme" /> property's name.
        /// </summary>
        public const string IsDarkThemePropertyName = "IsDarkTheme";

        private bool _isDarkTheme;

        /// <summary>
        /// Sets and gets the IsDarkTheme property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsDarkTheme
        {
            get
            {
                return _isDarkTheme;
            }

            set
            {
                if (_isDarkTheme == value)
                {
                    return;
                }

                _isDarkTheme = value;
                OnPropertyChanged(IsDarkThemePropertyName);

                if (value)
                {
                    SetThemeInner(ThemeNames.Dark);
                }
            }
        }

        /// <summary>
        /// The <see cref="IsThemeBusy" /> property's name.
        /// </summary>
        public const string IsThemeBusyPropertyName = "IsThemeBusy";

        /// <summary>
        /// Set by SetThemeInner: true from just before the theme switch until after the account
        /// service call.
        /// </summary>
        private bool _isThemeBusy = false;

        /// <summary>
        /// Sets and gets the IsThemeBusy property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsThemeBusy
        {
            get
            {
                return _isThemeBusy;
            }

            set
            {
                if (_isThemeBusy == value)
                {
                    return;
                }

                _isThemeBusy = value;
                OnPropertyChanged(IsThemeBusyPropertyName);
            }
        }
        #endregion Theme

        #region .Ctor
        /// <summary>
        /// Initializes a new instance of the SettingsGeneralViewModel class.
        /// </summary>
        public SettingsGeneralViewModel()
        {
            // LANGUAGE
            {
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

                // Case-insensitive match, so a current tag "EN" selects the "en" entry; with no
                // match the selection stays null. Assigning the field avoids running
                // SetLangaugeInner during construction.
                _selectedLanguage = _languages.FirstOrDefault(p =>
                    String.Equals(LanguageService.Resource.CurrentLanguageTag, p.Value, StringComparison.InvariantCultureIgnoreCase));
            }

            // THEME
            ThemeNames theme = (Application.Current as App).GetTheme();
            // Any theme other than Dark marks the light flag. Fields are written directly so
            // SetThemeInner does not run here.
            switch (theme)
            {
                case ThemeNames.Dark:
                    _isDarkTheme = true;
                    break;

                default:
                    _isLightTheme = true;
                    break;
            }
        }
        #endregion .Ctor

        #region PageBase
        /// <summary>
        /// Fields are written directly and then notified, so the setters' config saves do not run
        /// while values are loaded.
        /// </summary>
        public override void Initialize()
        {
            try
            {
                AppConfig appConfig = AppConfig.Instance;
                _isAutoStart = appConfig.IsAutoStart;
                _isAutoHide = appConfig.IsAutoHide;

                // 通知更新
                OnPropertyChanged(IsAutoStartPropertyName);
                OnPropertyChanged(IsAutoHidePropertyName);

                // REGION Configure language
                LanguageService.Resource.LanguageChanged += Resource_LanguageChanged;
                // ENDREGION

                // REGION Configure theme
                EventService.GetEvent<ThemeChangedEvent>().Subscribe(OnThemeChanged, Microsoft.Practices.Prism.PubSubEvents.ThreadOption.UIThread);
                // ENDREGION
            }
            catch (Exception ex)
            {
                // A failure part-way through may leave some subscriptions made; base.Initialize
                // still runs afterwards.
                LogService.Error(String.Format("Initialize failed.{0}{1}", Environment.NewLine, ex));
            }

            base.Initialize();
        }

        /// <summary>
        /// Publishes SettingsGeneralChangedEvent with a null payload on every release, whether or
        /// not a setting changed.
        /// </summary>
        public override void Release()
        {
            LanguageService.Resource.LanguageChanged -= Resource_LanguageChanged;
            EventService.GetEvent<SettingsGeneralChangedEvent>().Publish(null);
            EventService.GetEvent<ThemeChangedEvent>().Unsubscribe(OnThemeChanged);

            base.Release();
        }
        #endregion PageBase

        #region Private
        #region Theme
        /// <summary>
        /// Invoked from the theme setters. If the app already shows the selected theme it returns
        /// before touching IsThemeBusy. Otherwise it applies and saves the theme, awaits the
        /// debounced layout refresh, then notifies the account service.
        /// </summary>
        private async void SetThemeInner(ThemeNames selectedThemeName)
        {
            // Resolved on each call and may be null; the null check below then skips the remote
            // step.
            IAccountService ixtelinCenterService = IocService.GetInstance<IAccountService>();
            App app = Application.Current as App;
            AppConfig appConfig = AppConfig.Instance;

            var currentThemeName = app.GetTheme();
            if (currentThemeName == selectedThemeName)
            {
                LogService.Info(String.Format("The current theme is as same as selected one, no need modify:{0}", currentThemeName));
                return;
            }

            IsThemeBusy = true;

            await Task.Delay(100); // 等待100ms，等待UI的IsThemeBusy的ProgressBar动画准备止

            LogService.Info(String.Format("Change theme to:{0}", selectedThemeName));

            // The app applies the theme first and the config is saved after it; this uses Save()
            // with no argument, while the auto settings use Save(true).
            app.SetTheme(selectedThemeName);
            appConfig.Theme = selectedThemeName;
            appConfig.Save();

            // Awaiting the debounce keeps IsThemeBusy true for at least the 100 ms pause plus 500
            // ms here, even when a newer call skips this refresh.
            await UpdateLayoutAsync();

            // 通知Razer Center设置主题
            try
            {
                if (ixtelinCenterService != null)
                {
                    // A failure here is only warned about; the local theme and config are already
                    // changed.
                    await ixtelinCenterService.SetUIThemeAsync(selectedThemeName);
                }
            }
            catch (Exception ex)
            {
                LogService.Warn(String.Format("Set IxtelinCenter theme failed.{0}{1}", Environment.NewLine, ex));
            }

            IsThemeBusy = false;
        }

        /// <summary>
        /// Handles ThemeChangedEvent on the UI thread. It writes the fields and raises both
        /// notifications itself, so the setters, and with them SetThemeInner, do not run again.
        /// Example: Dark arrives while the light flag is set, so light becomes false, dark becomes
        /// true and both are notified.
        /// </summary>
        private void OnThemeChanged(ThemeNames theme)
        {
            // 根据当前外观来推算应该的IsLightTheme和IsDarkTheme，直接加判断，而忽略主题加载等异步因素
            if (theme == ThemeNames.Dark && _isDarkTheme)
            {
                return;
            }

            if (theme == ThemeNames.Light && _isLightTheme)
            {
                return;
            }

            // Any value other than Dark is treated as light here.
            if (theme == ThemeNames.Dark)
            {
                _isLightTheme = false;
                _isDarkTheme = true;
            }
            else
            {
                _isLightTheme = true;
                _isDarkTheme = false;
            }

            OnPropertyChanged(IsLightThemePropertyName);
            OnPropertyChanged(IsDarkThemePropertyName);
        }

        /// <summary>
        /// Example: calls at 0 ms and 200 ms store their own tick values. At 500 ms the first call
        /// finds the newer value and returns. At 700 ms the second still matches and refreshes the
        /// layout. Volatile access makes each call see the latest write.
        /// </summary>
        private async Task UpdateLayoutAsync()
        {
            // 只接受最后一次操作，丢弃过期操作
            Int64 operationCode = DateTime.Now.Ticks;
            Volatile.Write(ref _updateLayoutCode, operationCode);

            await Task.Delay(500); // 等待500ms看是否有新操作，如果有，则丢弃自己这次操作
            if (Volatile.Read(ref _updateLayoutCode) != operationCode)
            {
                return;
            }

            Application.Current.MainWindow.UpdateLayout();
        }
        #endregion Theme

        #region Language
        /// <summary>
        /// This check is ordinal and case-sensitive, unlike the constructor's case-insensitive
        /// lookup.
        /// </summary>
        private void SetLangaugeInner(SettingsAboutLanguageItem item)
        {
            if (item == null)
            {
                LogService.Error("item is null.");
                return;
            }

            if (item.Value == LanguageService.Resource.CurrentLanguageTag)
            {
                LogService.Error(String.Format("Current language tag is same as selected one: tag={0}", item.Value));
                return;
            }

            LogService.Info(String.Format("User set language: lang={0}", item.Value));

            LanguageService.SetLanguageTag(item.Value);

            // 记录到配置文件中的工作交由Language服务来完成
        }

        /// <summary>
        /// Sets the property rather than the field so the view is notified. A tag missing from the
        /// list sets the selection to null, which SetLangaugeInner logs and ignores.
        /// </summary>
        private void Resource_LanguageChanged(object sender, LanguageChangedEventArgs e)
        {
            // 如果本地化发生变化，则同步更新界面选项值
            if (_selectedLanguage != null && _selectedLanguage.Value == e.LanguageTag)
            {
                return;
            }

            SelectedLanguage = _languages.FirstOrDefault(p => p.Value == e.LanguageTag);
        }
        #endregion Language
        #endregion Private
    }
}
