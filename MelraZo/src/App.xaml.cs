/*
 * Runs the WPF application: it lets only one copy start by using a named mutex, and a later copy
 * posts a registered window message and exits. The first copy records its startup flags and runs
 * the bootstrapper. Theme switching replaces the theme resource dictionary inside the
 * application's merged dictionaries. Unhandled exceptions from the dispatcher and from the
 * AppDomain both lead to a single handler that logs, reports and shuts down. On exit Cef is shut
 * down and the mutex is released through Dispose.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using Ixtelin.Common.Native;
using Ixtelin.Common.Storage;
using CefSharp;

namespace MelraZo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, IDisposable
    {
        #region Fields

        /// <summary>
        /// Sent as wParam with the broadcast message when a later copy is started with -systray;
        /// WParamIsFromSystray compares against it.
        /// </summary>
        public const int SingleInstanceMessage_FromSystray = 1;
        private MelraZoBootstrapper _bootstrapper;
        /// <summary>
        /// Held only by the first copy; a later copy sets it to null so Dispose does not release a
        /// mutex it never owned.
        /// </summary>
        private Mutex _singleInstanceMutex;
        /// <summary>
        /// Never reset, because the handler always ends in Shutdown; it only blocks re-entry while
        /// the handler is still running.
        /// </summary>
        private bool _isShowFeedback;
        /// <summary>
        /// Every copy registers the same string, so this id is equal across processes and incoming
        /// messages can be matched against it.
        /// </summary>
        private uint _singleInstanceMessage;
        private bool _isStartedWithWindow;
        private bool _isStartedFromSystray;

        #endregion Fields

        #region Constructors

        public App()
        {
            // Covers UI-thread exceptions and exceptions from any other thread in the AppDomain.
            Current.DispatcherUnhandledException += Application_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        #endregion Constructors

        #region Properties

        public uint SingleInstanceMessage
        {
            get
            {
                return _singleInstanceMessage;
            }
        }

        public bool IsStartedWithWindow
        {
            get
            {
                return _isStartedWithWindow;
            }
        }

        public bool IsStartedFromSystray
        {
            get
            {
                return _isStartedFromSystray;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Takes the first merged dictionary whose source ends in Themes/&lt;name&gt;/All.xaml and
        /// parses &lt;name&gt;; for example "/MelraZo.Toolkit;component/Themes/Light/All.xaml"
        /// gives Light.
        /// </summary>
        public Common.Common.ThemeNames GetTheme()
        {
            Regex regex = new Regex(@"Themes/(?<ThemeName>\w+)/All\.xaml$", RegexOptions.IgnoreCase);
            var list = Application.Current.Resources.MergedDictionaries;
            string themeName = string.Empty;
            foreach (ResourceDictionary dictionary in list)
            {
                if (dictionary.Source == null || string.IsNullOrEmpty(dictionary.Source.OriginalString))
                {
                    continue;
                }
                Match match = regex.Match(dictionary.Source.OriginalString);
                if (match.Success)
                {
                    themeName = match.Groups["ThemeName"].Value;
                    break;
                }
            }
            Common.Common.ThemeNames t;
            // The parse is case-sensitive, and an empty name (no match found) fails, so both cases
            // fall back to Light.
            if (Enum.TryParse(themeName, out t))
            {
                return t;
            }
            return Common.Common.ThemeNames.Light;
        }

        public void SetTheme(Common.Common.ThemeNames theme)
        {
            Regex regex = new Regex(@"Themes/(?<ThemeName>\w+)/All\.xaml$", RegexOptions.IgnoreCase);
            var list = Application.Current.Resources.MergedDictionaries;
            ResourceDictionary currentThemeDictionary = null;
            string currentThemeName = null;
            // Unlike GetTheme there is no break, so the last matching dictionary counts as the
            // current theme.
            foreach (ResourceDictionary dict in list)
            {
                if (dict.Source == null || string.IsNullOrEmpty(dict.Source.OriginalString))
                {
                    continue;
                }
                Match match = regex.Match(dict.Source.OriginalString);
                if (match.Success)
                {
                    currentThemeDictionary = dict;
                    currentThemeName = match.Groups["ThemeName"].Value;
                }
            }
            // The name check ignores case; if the theme is unchanged, the method returns without
            // publishing ThemeChangedEvent.
            if (currentThemeDictionary != null && string.Equals(theme.ToString(), currentThemeName, StringComparison.OrdinalIgnoreCase))
            {
                LogService.Warn(string.Format("themeName == currentThemeName, no need change:{0}", currentThemeName));
                return;
            }
            LogService.Info(string.Format("Add new theme:{0}", theme));
            var uri = new Uri(string.Format("/MelraZo.Toolkit;component/Themes/{0}/All.xaml", theme), UriKind.RelativeOrAbsolute);
            var dictionary = new ResourceDictionary();
            dictionary.Source = uri;
            // The new dictionary is added before the old one is removed, so there is never a
            // moment with no theme merged.
            list.Add(dictionary);

            if (currentThemeDictionary != null)
            {
                LogService.Info(string.Format("Remove old theme:{0}", currentThemeName));
                list.Remove(currentThemeDictionary);
            }
            // Published only after a real swap.
            EventService.GetEvent<ThemeChangedEvent>().Publish(theme);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // AppDomain exceptions can come from any thread, so the handler is marshalled to the
            // dispatcher synchronously.
            if (Dispatcher.CheckAccess())
            {
                OnUnhandledExceptionOccurred(e.ExceptionObject as Exception);
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    OnUnhandledExceptionOccurred(e.ExceptionObject as Exception);
                }));
            }
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF's default termination;
            // OnUnhandledExceptionOccurred then shuts the app down itself.
            e.Handled = true;
            if (Dispatcher.CheckAccess())
            {
                OnUnhandledExceptionOccurred(e.Exception);
            }
            else
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    OnUnhandledExceptionOccurred(e.Exception);
                }));
            }
        }

        /// <summary>
        /// Fires the event when an exception is thrown that no code from within the app captured.
        /// </summary>
        /// <param name="ex">The exception in question.</param>
        protected virtual void OnUnhandledExceptionOccurred(Exception ex)
        {
            // Exceptions raised while this handler runs, for example from subscribers or feedback
            // code, return here instead of reporting again.
            if (_isShowFeedback)
            {
                return;
            }
            _isShowFeedback = true;
            try
            {
                LogService.Error(ex.ToString());
                try
                {
                    // Kept in its own try so a failing subscriber cannot stop the crash report.
                    EventService.GetEvent<AppUnhandleExceptionEvent>().Publish(ex);
                }
                catch { }
                // Reporting and feedback need the account service; if it is not ready, only a
                // message box is shown.
                if (AppService.IsAccountServiceInitialized)
                {
                    bool isSDKError = AccountSDKException.IsContainsSDKException(ex);

                    CrashReporter.Default.SendReport(ex, isSDKError, true);

                    var ixtelinCenter = IocService.GetInstance<IIxtelinCenterService>();
                    if (ixtelinCenter != null)
                    {
                        // Initialize must run before OpenFeedback.
                        if (!ixtelinCenter.IsInitialized)
                        {
                            ixtelinCenter.Initialize();
                        }
                        ixtelinCenter.OpenFeedback(UserFeedbackCategories.CrashReport);
                    }
                }
                else
                {
                    MessageBox.Show("Cortex start failed, please try again.", "MelraZo", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex2)
            {
                LogService.Error(ex2.ToString());
            }
            finally
            {
                // Runs even when reporting throws, so every unhandled exception ends the
                // application.
                Shutdown();
            }
        }

        /// <summary>
        /// True only for wParam 1, which a later copy posts when started with -systray.
        /// </summary>
        public static bool WParamIsFromSystray(int wParam)
        {
            return SingleInstanceMessage_FromSystray == wParam;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Arguments are trimmed and compared ignoring case, so " -SYSTRAY" sets the systray
            // flag; unknown arguments are ignored.
            foreach (var a in e.Args)
            {
                if (String.Equals(a.Trim(), "-autorun", StringComparison.InvariantCultureIgnoreCase))
                {
                    _isStartedWithWindow = true;
                }
                else if (String.Equals(a.Trim(), "-systray", StringComparison.InvariantCultureIgnoreCase))
                {
                    _isStartedFromSystray = true;
                }
            }

            // Based on the entry assembly's name, so every copy of the same executable uses the
            // same mutex and message name.
            var mutexName = Assembly.GetEntryAssembly().GetName().Name + ".Mutex";
            bool createNew;
            // Requests initial ownership; createNew is false when another process already created
            // the mutex.
            _singleInstanceMutex = new Mutex(true, mutexName, out createNew);
            _singleInstanceMessage = User32.RegisterWindowMessage(mutexName);
            if (!createNew)
            {
                // Another copy of Cortex is already started
                _singleInstanceMutex = null;
                int param = _isStartedFromSystray ? SingleInstanceMessage_FromSystray : 0;
                // Broadcast to all top-level windows; wParam is 1 for a -systray launch and 0
                // otherwise.
                User32.PostMessage(User32.HWND_BROADCAST, _singleInstanceMessage, param, 0);

                // This copy exits without running the bootstrapper.
                Application.Current.Shutdown();
            }
            else
            {
                base.OnStartup(e);

                // Makes the executable's folder the working directory so that relative paths
                // resolve against it.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                // Set before the bootstrapper runs.
                StorageService.SetAppName("Ixtelin", "MelraZo");
                _bootstrapper = new MelraZoBootstrapper();
                _bootstrapper.Run();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // Cef errors are swallowed so Dispose and base.OnExit still run.
                Cef.Shutdown();
            }
            catch { }
            Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// ReleaseMutex must run on the thread that acquired the mutex, which is the UI thread that
        /// ran OnStartup; the field is then cleared so a second Dispose does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && _singleInstanceMutex != null)
            {
                _singleInstanceMutex.ReleaseMutex();
                _singleInstanceMutex.Close();
                _singleInstanceMutex = null;
            }
        }

        #endregion Methods
    }
}
