/*
 * Holds the application's user settings as a lazily created singleton. It reads them from
 * AppConfig.xml in the Settings storage folder on first access and writes them back when Save is
 * called. LoadConfig starts from a fresh instance with field defaults and overwrites only the
 * values it can parse, so a missing, empty or partly broken file still yields usable settings.
 * Save rebuilds the whole XML document from the current fields, using the same element names that
 * LoadConfig matches. IsAutoStart is the exception: it keeps no field and is read from and written
 * to the current user's Windows Run registry key on every access.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Win32;
using Ixtelin.Common.Storage;

namespace MelraZo.Common.Common
{
    /// <summary>
    /// 全局配置类
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// Private so that instances come only from LoadConfig through Instance.
        /// </summary>
        private AppConfig()
        {
        }

        #region 静态实例操作

        private static AppConfig _instance;
        public static AppConfig Instance
        {
            get
            {
                // The first read loads the file; later reads return the same object, so changes
                // made through it are what Save writes.
                if (_instance == null)
                {
                    _instance = LoadConfig();
                }

                return _instance;
            }
        } 

        #endregion

        #region IsAutoHide

        /// <summary>
        /// The stored element name differs from the property name; renaming it would make existing
        /// files lose this value on load.
        /// </summary>
        private const string FieldName_IsAutoHide = "MinimizeToSystemTray";
        /// <summary>
        /// Default used when the file lacks the element or its value does not parse.
        /// </summary>
        private bool _isAutoHide = true;
        /// <summary>
        /// Gets or sets a value indicating whether to auto hide shell when loses focus.
        /// Close按钮的行为控制也用这个字段。
        /// </summary>
        public bool IsAutoHide
        {
            get { return _isAutoHide; }
            set { _isAutoHide = value; }
        }
        #endregion

        #region IsAutoStart

        public bool IsAutoStart
        {
            get
            {
                // CreateSubKey opens the Run key, creating it if absent, so the getter does not
                // fail on a profile without that key.
                using (RegistryKey localMachine64 = Registry.CurrentUser.CreateSubKey(
                    "Software\\Microsoft\\Windows\\CurrentVersion\\Run", RegistryKeyPermissionCheck.ReadSubTree))
                {
                    // Only presence matters: any non-empty string under the MelraZo value counts
                    // as enabled, whatever path it holds.
                    var val = localMachine64.GetValue("MelraZo", null) as string;
                    return !string.IsNullOrEmpty(val);
                }
            }
            set
            {
				using (RegistryKey localMachine64 = Registry.CurrentUser.CreateSubKey(
                    "Software\\Microsoft\\Windows\\CurrentVersion\\Run", RegistryKeyPermissionCheck.ReadWriteSubTree))
				{
					const string regKeyName = "MelraZo";
					// Enabling always rewrites the value, so it follows the current base
					// directory.
					if (value)
					{
						// For example, a base directory of C:\My App\ stores
						// "C:\My App\CortexLauncher.exe" -autorun. The path is quoted, so a
						// directory containing spaces is not cut at its first space.
						string strInit = string.Format("\"{0}\" -autorun", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CortexLauncher.exe"));

						localMachine64.SetValue(
							regKeyName,
							strInit
							);
					}
					else
					{
						// Passing false makes disabling a no-op instead of an exception when the
						// value is already absent.
						localMachine64.DeleteValue(regKeyName, false);
					}
				}
            }
        }

        #endregion

        #region IsShowOpenShellFromNatasaTip

        public const string FieldName_IsShowOpenShellFromNatasaTip = "IsShowOpenShellFromNatasaTip";
        private bool _isShowOpenShellFromNatasaTip = true;
        /// <summary>
        /// Gets or sets a value indicating whether to show tip when user open shell from Natasa.
        /// </summary>
        public bool IsShowOpenShellFromNatasaTip
        {
            get { return _isShowOpenShellFromNatasaTip; }
            set { _isShowOpenShellFromNatasaTip = value; }
        }

        #endregion

        #region ShellSize

        public const string FieldName_ShellSize = "ShellSize";
        /// <summary>
        /// Size.Empty is the default, so an unset or unparsable stored size stays distinguishable
        /// from a real width and height.
        /// </summary>
        private System.Windows.Size _shellSize = System.Windows.Size.Empty;
        /// <summary>
        /// 主窗口的大小
        /// </summary>
        public System.Windows.Size ShellSize
        {
            get { return _shellSize; }
            set { _shellSize = value; }
        }

        #endregion

        #region ShellState

        public const string FieldName_ShellState = "ShellState";
        /// <summary>
        /// Holds the enum's zero value until a stored state is loaded.
        /// </summary>
        private WindowState _shellState;
        /// <summary>
        /// 主窗口当前的窗口状态
        /// </summary>
        public WindowState ShellState
        {
            get { return _shellState; }
            set { _shellState = value; }
        } 

        #endregion
        #region 主题

        public const string FieldName_Theme = "Theme";
        private ThemeNames _theme = ThemeNames.Dark;
        public ThemeNames Theme
        {
            get { return _theme; }
            set { _theme = value; }
        }

        public const string FieldName_ForceDarkTheme = "ForceDarkTheme";
        /// <summary>
        /// Defaults to true, independent of Theme; both are stored as separate elements.
        /// </summary>
        private bool _foreDarkTheme = true;
        /// <summary>
        /// 强制暗黑皮肤。
        /// </summary>
        public bool ForceDarkTheme
        {
            get{ return _foreDarkTheme; }
            set{ _foreDarkTheme = value; }
        }

        #endregion

        #region SystemNotificationSettings

        public const string FieldName_SystemNotificationSettings = "SystemNotificationSettings";
        /// <summary>
        /// Created once and exposed without a setter; loading and callers change its flags in place
        /// rather than replacing it.
        /// </summary>
        private SystemNotificationSettings _systemNotificationSettings = new SystemNotificationSettings();
        /// <summary>
        /// 通知设置，
        /// 包括打开是否弹出通知，Z幻银台信息弹出通知，游戏上架通知。
        /// </summary>
        public SystemNotificationSettings SystemNotificationSettings
        {
            get { return _systemNotificationSettings; }
        }

        #endregion

        /// <summary>
        /// Same as Save(false).
        /// </summary>
        public void Save()
        {
            Save(false);
        }

        /// <summary>
        /// Writes every field, so values never set appear in the output with their defaults;
        /// isFlush is handed to StorageService.SaveFile unchanged.
        /// </summary>
        public void Save(bool isFlush)
        {
            XDocument document = new XDocument();
            XElement root = new XElement("AppConfig");
            document.Add(root);

            // bool.ToString writes True or False, which bool.TryParse in LoadConfig accepts back.
            root.Add(new XElement(FieldName_IsAutoHide, _isAutoHide.ToString()));
            root.Add(new XElement(FieldName_IsShowOpenShellFromNatasaTip, _isShowOpenShellFromNatasaTip.ToString()));
            // Written in the invariant form ("width,height") that Size.Parse reads back; an empty
            // size is written as "Empty".
            root.Add(new XElement(FieldName_ShellSize, _shellSize.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            // Enum values are written by name so Enum.TryParse can read them back; renaming an
            // enum member would make older files fail to parse for that field.
            root.Add(new XElement(FieldName_ShellState, _shellState.ToString()));
            root.Add(new XElement(FieldName_Theme, _theme.ToString()));
            root.Add(new XElement(FieldName_ForceDarkTheme, _foreDarkTheme.ToString()));

            // Notification flags are nested one level under their own element and are matched
            // child by child in LoadConfig.
            var settingsElem = new XElement(
                FieldName_SystemNotificationSettings,
                new XElement("Enabled", _systemNotificationSettings.Enabled.ToString()),
                new XElement("ZSilverRelatedEnabled", _systemNotificationSettings.ZSilverRelatedEnabled.ToString()),
                new XElement("GameLaunchRelatedEnabled", _systemNotificationSettings.GameLaunchRelatedEnabled.ToString())
                );
            root.Add(settingsElem);

            try
            {
                StorageService.SaveFile(StorageFolders.Settings, "AppConfig.xml", document.ToString(), isFlush);
            }
            catch (Exception ex)
            {
                // A failed write is only logged; the caller gets no exception and the in-memory
                // settings remain as they were.
                Logging.LogService.Error(string.Format("Save file failed.\r\n{0}", ex));
            }
        }

        /// <summary>
        /// Never returns null: every failure path hands back an instance holding the defaults plus
        /// whatever fields were applied before the failure.
        /// </summary>
        private static AppConfig LoadConfig()
        {
            AppConfig config = new AppConfig();

            string content;
            try
            {
                content = StorageService.GetFile(StorageFolders.Settings, "AppConfig.xml");
            }
            catch (Exception ex)
            {
                Logging.LogService.Error(string.Format("Get file failed.\r\n{0}", ex));
                // A read failure leaves all defaults in place.
                return config;
            }

            // Null or empty content skips parsing and returns the defaults.
            if (!string.IsNullOrEmpty(content))
            {
                try
                {
                    var document = XDocument.Parse(content);
                    // Elements are matched by local name in any order; unknown names are ignored
                    // and a repeated name is applied again, so the last one wins.
                    foreach (var element in document.Root.Elements())
                    {
                        if (FieldName_IsAutoHide == element.Name.LocalName)
                        {
                            bool isAutoHide;
                            // A value that does not parse is logged and the default is kept, so
                            // one bad field does not discard the others.
                            if (bool.TryParse(element.Value, out isAutoHide))
                            {
                                config.IsAutoHide = isAutoHide;
                            }
                            else
                            {
                                Logging.LogService.Error(string.Format("Field parse failed: Field={0}",
                                    FieldName_IsAutoHide));
                            }
                        }
                        else if (FieldName_IsShowOpenShellFromNatasaTip == element.Name.LocalName)
                        {
                            bool isShow;
                            if (bool.TryParse(element.Value, out isShow))
                            {
                                config.IsShowOpenShellFromNatasaTip = isShow;
                            }
                            else
                            {
                                Logging.LogService.Error(string.Format("Field parse failed: Field={0}",
                                    FieldName_IsShowOpenShellFromNatasaTip));
                            }
                        }
                        else if (FieldName_ShellSize == element.Name.LocalName)
                        {
                            // Unlike the other fields, a failed parse here still assigns
                            // Size.Empty, replacing whatever an earlier element had set.
                            Size shellSize = Size.Empty;
                            try
                            {
                                // Size.Parse reads the invariant "width,height" form and the
                                // "Empty" text produced by Save; other text throws and is caught
                                // below.
                                shellSize = Size.Parse(element.Value);
                            }
                            catch (Exception ex)
                            {
                                Logging.LogService.Error(
                                    string.Format("Field parse failed: Field={0}\r\n{1}", FieldName_ShellSize, ex));
                            }

                            config.ShellSize = shellSize;
                        }
                        else if (FieldName_ShellState == element.Name.LocalName)
                        {
                            WindowState state;
                            // Enum.TryParse matches by member name, the form Save writes, for
                            // example Maximized.
                            if (Enum.TryParse(element.Value ?? string.Empty, out state))
                            {
                                config.ShellState = state;
                            }
                            else
                            {
                                Logging.LogService.Error(string.Format("Field parse failed: Field={0}",
                                    FieldName_ShellState));
                            }
                        }
                        else if (FieldName_Theme == element.Name.LocalName)
                        {
                            ThemeNames theme;
                            if (Enum.TryParse(element.Value, out theme))
                            {
                                config.Theme = theme;
                            }
                            else
                            {
                                Logging.LogService.Error(string.Format("Field parse failed: Field={0}",
                                    FieldName_Theme));
                            }
                        }
                        else if (FieldName_ForceDarkTheme == element.Name.LocalName)
                        {
                            bool forceDarkTheme;
                            if (bool.TryParse(element.Value, out forceDarkTheme))
                            {
                                config.ForceDarkTheme = forceDarkTheme;
                            }
                            else
                            {
                                Logging.LogService.Error(string.Format("Field parse failed: Field={0}",
                                    FieldName_ForceDarkTheme));
                            }
                        }
                        else if (FieldName_SystemNotificationSettings == element.Name.LocalName)
                        {
                            // Each notification flag is read on its own; a missing child leaves
                            // that flag at the value already held by the
                            // SystemNotificationSettings instance.
                            foreach (var childElem in element.Elements())
                            {
                                if ("Enabled" == childElem.Name.LocalName)
                                {
                                    bool enabled;
                                    if (bool.TryParse(childElem.Value, out enabled))
                                    {
                                        config.SystemNotificationSettings.Enabled = enabled;
                                    }
                                    else
                                    {
                                        // Bad notification values are logged at warning level with
                                        // the element name and raw value, and the flag keeps its
                                        // current value.
                                        Logging.LogService.Warn(
                                            string.Format("Field parse failed: name={0}, value={1}",
                                                childElem.Name, childElem.Value));
                                    }
                                }
                                else if ("ZSilverRelatedEnabled" == childElem.Name.LocalName)
                                {
                                    bool enabled;
                                    if (bool.TryParse(childElem.Value, out enabled))
                                    {
                                        config.SystemNotificationSettings.ZSilverRelatedEnabled = enabled;
                                    }
                                    else
                                    {
                                        Logging.LogService.Warn(
                                            string.Format("Field parse failed: name={0}, value={1}",
                                                childElem.Name, childElem.Value));
                                    }
                                }
                                else if ("GameLaunchRelatedEnabled" == childElem.Name.LocalName)
                                {
                                    bool enabled;
                                    if (bool.TryParse(childElem.Value, out enabled))
                                    {
                                        config.SystemNotificationSettings.GameLaunchRelatedEnabled = enabled;
                                    }
                                    else
                                    {
                                        Logging.LogService.Warn(
                                            string.Format("Field parse failed: name={0}, value={1}",
                                                childElem.Name, childElem.Value));
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Malformed XML or an exception inside the element loop ends parsing; fields
                    // applied before that point stay set.
                    Logging.LogService.Error(string.Format("Parse content failed.\r\n{0}", ex));
                }
            }

            return config;
        }
    }
}
