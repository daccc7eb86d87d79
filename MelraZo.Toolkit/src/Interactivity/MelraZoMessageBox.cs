using System;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// Message boxes in the program's look: the default notification or confirmation dialog, shown
    /// inline in the main window when it is visible and in a window of its own otherwise.
    /// </summary>
    public static class MelraZoMessageBox
    {
        public static void Show(string content)
        {
            Show(new Notification { Content = content });
        }

        public static void Show(string title, string content)
        {
            Show(new Notification { Title = title, Content = content });
        }

        public static void Show(INotification notification)
        {
            Show(notification, null);
        }

        /// <summary>
        /// The callback runs when the box is closed; for a confirmation, Confirmed tells whether OK
        /// was chosen.
        /// </summary>
        public static void Show<T>(T notification, Action<T> callback) where T : INotification
        {
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow != null && mainWindow.IsVisible && mainWindow.WindowState != WindowState.Minimized
                && mainWindow is Common.Navigation.IInlineDialogSupport)
            {
                DialogService.ShowInline(null, HorizontalAlignment.Center, VerticalAlignment.Center, InlineDialogStyles.Default, notification, callback);
            }
            else
            {
                DialogService.Show((string)null, WindowStartupLocation.CenterScreen, notification, callback);
            }
        }

        /// <summary>
        /// Completes with the notification once the box is closed.
        /// </summary>
        public static Task<T> ShowAsync<T>(T notification) where T : INotification
        {
            var taskCompletionSource = new TaskCompletionSource<T>();
            Show(notification, n => taskCompletionSource.SetResult(n));
            return taskCompletionSource.Task;
        }
    }
}
