// Stand-in for the maker's account manager SDK ("Natasha"), a sign-in service that cannot be had.
// It signs in the user named by the appSettings key "AccountManager.UserName" (default: the
// Windows user name), raises the completion events the callers wait for from inside each Start*
// call, and never blocks. The UI language and theme are kept per user in a file under the local
// application data folder (Ixtelin\AccountManager); profile and settings live in memory.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ixtelin.ActionService;
using Ixtelin.AccountManager.ConnectedAccounts;

namespace Ixtelin.AccountManager
{
    public class AccountManagerClient
    {
        public const string UserNameSetting = "AccountManager.UserName";

        private readonly object _lock = new object();
        private readonly Dictionary<string, RzSetting> _settings = new Dictionary<string, RzSetting>();
        private IxtelinUser _user;
        private UserProfile _profile;
        private Languages _language = Languages.System;
        private UiTheme _theme = UiTheme.Night;

        public AccountManagerClient()
        {
            ConnectedAccounts = new ConnectedAccountClient(GetCurrentUser);
        }

        public event EventHandler<LoginEventArgs> LoginComplete;
        public event EventHandler<LogoutEventArgs> LogoutStarted;
        public event EventHandler<LogoutEventArgs> LogoutComplete;
        public event EventHandler<UserProfileUpdatedEventArgs> UserProfileUpdated;
        public event EventHandler<UILanguageChangedEventArgs> UILanguageChanged;
        public event EventHandler<SettingChangedEventArgs> GlobalSettingChanged;
        public event EventHandler<UIThemeChangedEventArgs> UIThemeChanged;

        public ConnectedAccountClient ConnectedAccounts { get; private set; }

        #region Sign-in

        public IxtelinUser GetCurrentUser()
        {
            lock (_lock)
            {
                return _user;
            }
        }

        public void StartLogin()
        {
            string name = ConfigurationManager.AppSettings[UserNameSetting];
            if (string.IsNullOrWhiteSpace(name))
            {
                name = Environment.UserName;
            }

            IxtelinUser user;
            lock (_lock)
            {
                _user = new IxtelinUser
                {
                    UUID = NameToId(name),
                    LoginID = name,
                    Token = Guid.NewGuid().ToString("N"),
                    OnlineState = UserOnlineState.Online,
                };
                _profile = new UserProfile { NickName = name, Gender = Gender.Unspecified };
                user = _user;
            }
            _language = Languages.System;
            _theme = UiTheme.Night;
            LoadPreferences();
            LoginComplete?.Invoke(this, new LoginEventArgs { Result = LoginResult.Succeed, User = user });
        }

        public void StartLogout()
        {
            var args = new LogoutEventArgs { Reason = LogoutReason.UserRequest };
            LogoutStarted?.Invoke(this, args);
            lock (_lock)
            {
                _user = null;
                _profile = null;
            }
            LogoutComplete?.Invoke(this, args);
        }

        /// <summary>
        /// A renewed token comes back as a LoginComplete for the same user.
        /// </summary>
        public void RefreshToken()
        {
            IxtelinUser user;
            lock (_lock)
            {
                if (_user == null)
                {
                    throw new InvalidOperationException("No user signed in.");
                }
                _user.Token = Guid.NewGuid().ToString("N");
                user = _user;
            }
            LoginComplete?.Invoke(this, new LoginEventArgs { Result = LoginResult.UnofficialUser, User = user });
        }

        public bool VerifyTosConsent(string serviceCode, IxtelinApps application)
        {
            return GetCurrentUser() != null;
        }

        public void StartAutoRegistration()
        {
        }

        public void StopAutoRegistration()
        {
        }

        #endregion

        #region Profile, language, theme

        public UserProfile GetUserProfile()
        {
            lock (_lock)
            {
                return _profile;
            }
        }

        public UserProfile RefreshUserProfile()
        {
            return GetUserProfile();
        }

        public void UpdateUserProfile(UserProfile profile)
        {
            lock (_lock)
            {
                _profile = profile;
            }
            UserProfileUpdated?.Invoke(this, new UserProfileUpdatedEventArgs { Profile = profile });
        }

        public UILanguage GetUILanguage()
        {
            return new UILanguage { Language = _language };
        }

        public void SetUILanguage(Languages language)
        {
            if (_language == language)
            {
                return;
            }
            _language = language;
            SavePreferences();
            UILanguageChanged?.Invoke(this, new UILanguageChangedEventArgs { NewLanguage = new UILanguage { Language = language } });
        }

        public UiTheme GetUITheme()
        {
            return _theme;
        }

        public void SetUITheme(UiTheme theme)
        {
            if (_theme == theme)
            {
                return;
            }
            _theme = theme;
            SavePreferences();
            UIThemeChanged?.Invoke(this, new UIThemeChangedEventArgs { NewTheme = theme });
        }

        #endregion

        #region Settings

        public SettingReadResult GetSetting(string folder, string name, SettingSource source, SettingSource fallback)
        {
            RzSetting setting;
            lock (_lock)
            {
                _settings.TryGetValue(Key(folder, name), out setting);
            }
            var found = setting != null ? ReadResult.Success : ReadResult.NotFound;
            return new SettingReadResult { Success = setting != null, ResultLocal = found, ResultServer = found, Setting = setting };
        }

        public SaveResult SetSetting(RzSetting setting, SettingSaveType saveType)
        {
            if (setting == null || string.IsNullOrEmpty(setting.Name))
            {
                return SaveResult.Fail;
            }
            lock (_lock)
            {
                _settings[Key(setting.Path, setting.Name)] = setting;
            }
            GlobalSettingChanged?.Invoke(this, new SettingChangedEventArgs { Setting = setting });
            return SaveResult.Success;
        }

        /// <summary>
        /// An empty name lists every setting in the folder.
        /// </summary>
        public List<SettingDefinition> GetSettingList(string folder, string name, SettingSource source)
        {
            lock (_lock)
            {
                return _settings.Values
                    .Where(s => string.Equals(s.Path ?? string.Empty, folder ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                        && (string.IsNullOrEmpty(name) || string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)))
                    .Select(s => new SettingDefinition(s.Path, s.Name, DateTime.MinValue))
                    .ToList();
            }
        }

        /// <summary>
        /// With no server, local and remote copies never differ: the sync ends at once with Ok.
        /// </summary>
        public void StartSync(IEnumerable<string> folders, Action<SyncProgressEventArgs> progress, Action<SyncStatus> complete)
        {
            complete?.Invoke(SyncStatus.Ok);
        }

        public SaveResult ResolveConflict(string path, string name, SettingSource source)
        {
            return SaveResult.Success;
        }

        public void CancelSync()
        {
        }

        #endregion

        public int SubmitFeedback(FeedbackData data)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("[account manager stand-in] feedback not sent (no server): {0}", data?.Title));
            return 0;
        }

        private string PreferencesPath()
        {
            var user = GetCurrentUser();
            if (user == null)
            {
                return null;
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Ixtelin", "AccountManager", user.UUID + ".txt");
        }

        private void LoadPreferences()
        {
            var path = PreferencesPath();
            if (path == null || !File.Exists(path))
            {
                return;
            }
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split(new[] { '=' }, 2);
                if (parts.Length == 2 && parts[0] == "Language")
                {
                    Enum.TryParse(parts[1], out _language);
                }
                else if (parts.Length == 2 && parts[0] == "Theme")
                {
                    Enum.TryParse(parts[1], out _theme);
                }
            }
        }

        private void SavePreferences()
        {
            var path = PreferencesPath();
            if (path == null)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, new[] { "Language=" + _language, "Theme=" + _theme });
        }

        private static string Key(string folder, string name)
        {
            return (folder ?? string.Empty).ToLowerInvariant() + "/" + (name ?? string.Empty).ToLowerInvariant();
        }

        /// <summary>
        /// The same user name always gives the same ID, so per-user folders stay put between runs.
        /// </summary>
        private static string NameToId(string name)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name.ToLowerInvariant()))).ToString();
            }
        }
    }
}
