/*
 * Keeps process-wide application state in static fields and runs the shutdown sequence. Initialize
 * must be called before Shutdown, which uses the stored Application and release delegate. GetTheme
 * falls back to Light until a theme delegate is supplied. Shutdown publishes
 * AppShutdownStartedEvent, releases modules and flushes storage when the account service is
 * initialized, then calls Application.Shutdown on the dispatcher's thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Shell;
using Microsoft.Practices.ServiceLocation;
using Ixtelin.Common.Storage;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;

namespace MelraZo.Common.Common
{
    public static class AppService
    {
        /// <summary>
        /// Set only by Shutdown and never cleared, so it stays true for the rest of the process
        /// once shutdown begins.
        /// </summary>
        public static bool IsShutdowning
        {
            get { return _isShutdowning; }
        }

        public static bool IsAccountServiceInitialized
        {
            get { return _isAccountServiceInitialized; }
            set { _isAccountServiceInitialized = value; }
        }

        public static bool IsStartedWithWindows
        {
            get { return _isStartedWithWindows; }
            set { _isStartedWithWindows = value; }
        }

        public static bool IsShutdownFromSystray
        {
            get { return _isShutdownFromSystray; }
            set { _isShutdownFromSystray = value; }
        }

        private static Application _app;
        private static IServiceLocator _serviceLocator;
        private static Func<Task> _releaseModulesFunc;
        private static Func<ThemeNames> _getTheme;
        private static bool _isShutdowning = false;
        private static bool _isAccountServiceInitialized = false;
        private static bool _isStartedWithWindows = false;
        private static bool _isShutdownFromSystray = false;

        public static void Initialize(Application app, IServiceLocator serviceLocator, Func<Task> releaseModulesFunc, Func<ThemeNames> getTheme)
        {
            _app = app;
            _serviceLocator = serviceLocator;
            _releaseModulesFunc = releaseModulesFunc;
            _getTheme = getTheme;
        }

        public static ThemeNames GetTheme()
        {
            // Light is returned before Initialize supplies a delegate, or if it was given null.
            if (_getTheme == null)
            {
                return ThemeNames.Light;
            }

            return _getTheme();
        }

        /// <summary>
        /// async void: callers cannot await it or observe its exceptions; it returns to the caller
        /// at the first await while the rest continues later.
        /// </summary>
        public static async void Shutdown()
        {
            // A second call after shutdown has started returns at once, so modules are not
            // released twice.
            if (_isShutdowning)
            {
                return;
            }

            LogService.Info("Start shutdown");

            // Set before publishing so subscribers to the event already see IsShutdowning as true.
            _isShutdowning = true;

            LogService.Info("Publish shutdown event");
            EventService.GetEvent<AppShutdownStartedEvent>().Publish(null);

            // 如果程序的启动未完成时，调用网络接口会导致死锁，使程序无法退出。这个Bug还没彻底解决，所以先绕过去。
            if (_isAccountServiceInitialized)
            {
                LogService.Info("Release modules");
                try
                {
                    // 会调用网络接口
                    await _releaseModulesFunc();
                }
                catch (Exception ex)
                {
                    // Failures are logged and shutdown carries on, so the application still exits.
                    LogService.Error(string.Format("Release modules failed.\r\n{0}", ex));
                }

                LogService.Info("StorageService flush");
                try
                {
                    // Runs the flush on a thread-pool thread so the calling thread is not blocked
                    // while files are written.
                    await Task.Run(() => StorageService.FlushAllFile());
                }
                catch (Exception ex)
                {
                    LogService.Error(string.Format("Save file failed.\r\n{0}", ex));
                }
            }

            LogService.Info("Call Application.Shutdown");
            // Application methods must run on the dispatcher's thread, and this point can be
            // reached off it, so the call is marshalled when needed.
            if (_app.Dispatcher.CheckAccess())
            {
                _app.Shutdown();
            }
            else
            {
                await _app.Dispatcher.BeginInvoke((Action)(_app.Shutdown));
            }
        }

        public static void ShowMainWindow()
        {

        }

        public static void HideMainWindow()
        {

        }
    }
}
