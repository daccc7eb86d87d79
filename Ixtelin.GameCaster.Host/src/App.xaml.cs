/*
 * Starts the host only when it is launched with at least two arguments. The first argument is
 * stored as the parent process id. The second is parsed as an integer window handle and stored on
 * the shared main view model. With fewer arguments the process exits at once with code 0. It then
 * hooks unhandled-exception handlers for both the UI dispatcher and the app domain; each logs the
 * error and shuts down with exit code -1.
 */
using System;
using System.Windows;

namespace Ixtelin.GameCaster.Host
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {

        protected override void OnStartup(StartupEventArgs e)
        {
            if (e.Args==null || e.Args.Length < 2)
            {
                Environment.Exit(0);
            }
            else
            {
                ViewModel.MainViewModel.Instance.ParentProcessId = e.Args[0];
                // Int32.Parse throws on non-numeric text or on a value outside the Int32 range.
                // This runs before the handlers below are attached.
                ViewModel.MainViewModel.Instance.ParentProcessIntptr = new IntPtr(Int32.Parse(e.Args[1]));
                DispatcherUnhandledException += App_DispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                base.OnStartup(e);
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                var str = string.Format("CurrentDomain_UnhandledException {0} {1}", e, e?.ExceptionObject);
                Common.FPSService.Instance.PrintLog(str, true);
            }
            catch (Exception)
            {

            }
            finally
            {
                Application.Current.Shutdown(-1);
            }
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                var str = string.Format("App_DispatcherUnhandledException {0} {1}", e, e?.Exception?.Message);
                Common.FPSService.Instance.PrintLog(str, true);
            }
            catch (Exception)
            {

            }
            finally
            {
                Application.Current.Shutdown(-1);
            }
        }
    }
}
