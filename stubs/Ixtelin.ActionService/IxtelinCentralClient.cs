// Stand-in for the maker's Ixtelin.ActionService library: the client of the desktop centre host.
// No centre host runs on this machine, so the client writes each request to the trace; nothing is
// shown and the host never asks the app to exit.
using System;
using System.Diagnostics;

namespace Ixtelin.ActionService
{
    public class AppExitEventArgs : EventArgs
    {
        public IxtelinApps Application { get; set; }
    }

    public class IxtelinCentralClient : IDisposable
    {
        public event EventHandler<AppExitEventArgs> ExitApp;

        public void SetSystemTray(SystemTrayRoot root)
        {
            Trace.WriteLine(string.Format("[centre stand-in] tray set for {0} ({1} items)", root.Application, root.Items.Count));
        }

        public void ShowPage(Enum page)
        {
            Trace.WriteLine(string.Format("[centre stand-in] no centre host: page {0} not shown", page));
        }

        public void SetFeedbackTemplate(IxtelinApps application, FeedbackData data)
        {
        }

        public void ShowFeedbackPage(IxtelinApps application)
        {
            Trace.WriteLine(string.Format("[centre stand-in] no centre host: feedback page for {0} not shown", application));
        }

        public void ShowSystemTrayMessage(string title, string text, SystrayMessageIcon icon)
        {
            Trace.WriteLine(string.Format("[centre stand-in] tray message ({0}): {1} - {2}", icon, title, text));
        }

        public void Dispose()
        {
        }
    }
}
