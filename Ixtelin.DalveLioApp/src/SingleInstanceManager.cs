/*
 * Uses the Visual Basic single-instance application model to keep one installer process running.
 * The first launch runs the WPF app, and later launches only restore its window.
 */
using Microsoft.VisualBasic.ApplicationServices;

namespace Ixtelin.DalveLioApp
{
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        private InstallerApp app;

        public SingleInstanceManager()
        {
            IsSingleInstance = true;
        }

        protected override bool OnStartup(StartupEventArgs e)
        {
            app = new InstallerApp();
            app.Run();
            // Run blocks until the WPF app exits. Returning false stops the base class from
            // starting its own message loop.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            app.Activate();
        }
    }
}
