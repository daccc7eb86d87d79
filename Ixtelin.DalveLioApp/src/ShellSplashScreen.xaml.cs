/*
 * Splash window that serves as the application's main window until a CloseSplashScreenEvent
 * arrives. It then shows the Shell, hands the main-window role over to it, and closes itself one
 * second after the Shell first renders. Its event handlers run on the UI thread. They drive the
 * taskbar progress display, and they show a wait cursor and block input while manifest downloads
 * are in progress.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

using Ixtelin.DalveLioCommon;


namespace Ixtelin.DalveLioApp
{
    public partial class ShellSplashScreen
    {
        private readonly IEventAggregator eventAggregator;
        private readonly Shell shell;
        private readonly IUnityContainer unityContainer;

        private Border border;

        public ShellSplashScreen(IEventAggregator eventAggregator, Shell shell, IUnityContainer unityContainer)
        {
            InitializeComponent();
            Background = Brushes.Transparent;
            this.eventAggregator = eventAggregator;
            this.shell = shell;
            this.unityContainer = unityContainer;

            // Set at once, so that cursor changes and the Closing check apply to the splash until
            // the hand-over.
            Application.Current.MainWindow = this;

            this.eventAggregator.GetEvent<TaskbarProgressEvent>().Subscribe(OnTaskbarProgressEvent, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<ManifestDownloadEvent>().Subscribe(OnManifestDownloadEvent, ThreadOption.UIThread);
            this.eventAggregator.GetEvent<CloseSplashScreenEvent>().Subscribe(OnCloseSplashScreenEvent, ThreadOption.UIThread);
        }

        private void OnCloseSplashScreenEvent(EventArgs args)
        {
            // Subscribed before Show so the first render is not missed. Setting Owner afterwards
            // keeps the splash above the Shell until it closes. Moving MainWindow to the Shell
            // lets the Closing handler tell that the hand-over has happened.
            shell.ContentRendered += ShellOnContentRendered;
            shell.Show();
            Activate();

            Owner = shell;
            Application.Current.MainWindow = shell;
        }

        private object cursorLock = new object();

        /// <summary>
        /// Counts manifest downloads that have begun but not yet ended. Begin and end events must
        /// pair up, because the count is only compared with 0 and 1.
        /// </summary>
        private int inProgressCount;

        private void OnManifestDownloadEvent(ManifestDownloadEventArgs args)
        {
            lock (cursorLock)
            {
                if (args.IsBeginning)
                    inProgressCount++;
                else
                    inProgressCount--;

                // For begin, begin, end, end the count goes 1, 2, 1, 0. The wait cursor and
                // blocked input start on the first begin and are undone on the last end, with
                // nothing changed in between.
                if (inProgressCount == 0)
                {
                    Application.Current.MainWindow.Cursor = Cursors.Arrow;
                    var control = MainContent.Content as IxtelinWindowControlBase;
                    if (control?.Content is UIElement)
                    {
                        var content = (UIElement)control.Content;
                        content.IsHitTestVisible = true;
                    }
                }
                else if (args.IsBeginning && inProgressCount == 1)
                {
                    Application.Current.MainWindow.Cursor = Cursors.Wait;
                    var control = MainContent.Content as IxtelinWindowControlBase;
                    if (control?.Content is UIElement)
                    {
                        var content = (UIElement)control.Content;
                        content.IsHitTestVisible = false;
                    }
                }
            }
        }

        private void OnTaskbarProgressEvent(TaskbarProgressEventArgs args)
        {
            TaskbarItemInfo.ProgressState = args.State;
            TaskbarItemInfo.ProgressValue = args.Progress;
        }

        private void ShellOnContentRendered(object sender, EventArgs eventArgs)
        {
            // Unsubscribes so this runs only once. The one-second wait happens on a pool thread so
            // the UI stays responsive. Close is sent back through the dispatcher because the
            // window may only be closed from its own thread.
            shell.ContentRendered -= ShellOnContentRendered;
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(1000);
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Close));
            });
        }

        private void ShellSplashScreenOnClosing(object sender, CancelEventArgs e)
        {
            // If the splash is still the main window, the hand-over has not happened yet, so
            // closing the splash also closes the Shell, which has not been shown.
            if (Application.Current.MainWindow == this)
                shell.Close();
        }
    }
}
