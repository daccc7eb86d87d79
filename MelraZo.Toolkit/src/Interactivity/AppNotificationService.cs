using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Common;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// Pops up notifications in the bottom right corner of the main window, newest at the bottom.
    /// Notifications holds those shown (as Show returned them) until their FinishInteraction runs;
    /// NotReadCount those of them not clicked yet.
    /// </summary>
    public static class AppNotificationService
    {
        private static readonly ObservableCollection<IInteractionRequestAware> _notifications = new ObservableCollection<IInteractionRequestAware>();
        private static readonly HashSet<IInteractionRequestAware> _readNotifications = new HashSet<IInteractionRequestAware>();
        private static readonly List<NotificationPopup> _popups = new List<NotificationPopup>();

        public static ObservableCollection<IInteractionRequestAware> Notifications
        {
            get { return _notifications; }
        }

        public static int NotReadCount
        {
            get { return _notifications.Count(p => !_readNotifications.Contains(p)); }
        }

        public static event EventHandler<AppNotificationNotRreadCountArgs> NotReadCountChanged;

        /// <summary>
        /// Shows the content view exported under the contract (the notification's title and text
        /// when the contract is empty). The callbacks get the notification on a click and once it
        /// is closed. The result is the content's view model (or the content view) when it is
        /// IInteractionRequestAware, else the popup; its FinishInteraction closes the popup.
        /// </summary>
        public static IInteractionRequestAware Show<T>(string contentContract, T notification, Action<T> clickCallback, Action<T> closeCallback = null) where T : AppNotification
        {
            if (notification == null) throw new ArgumentNullException("notification");

            object content = string.IsNullOrEmpty(contentContract) ? null : IocService.GetInstance<object>(contentContract);
            var popup = new NotificationPopup(content, notification, notification.IsClickEnabled,
                notification.IsShowCloseButton, notification.IsAutoClose);
            var handle = popup.InteractionHandle;
            popup.Clicked += (s, e) =>
            {
                if (_readNotifications.Add(handle))
                {
                    OnNotReadCountChanged();
                }
                clickCallback?.Invoke(notification);
            };
            popup.Closed += (s, e) =>
            {
                _popups.Remove(popup);
                closeCallback?.Invoke(notification);
            };
            // The entry outlives the popup: it leaves Notifications once the handle's
            // FinishInteraction runs (its owner finishes or dismisses it, or the close button).
            var finishInteraction = handle.FinishInteraction;
            handle.FinishInteraction = () =>
            {
                finishInteraction();
                if (_notifications.Remove(handle) && !_readNotifications.Remove(handle))
                {
                    OnNotReadCountChanged();
                }
            };

            double offset = _popups.Sum(p => p.ActualHeight + 10);
            _popups.Add(popup);
            _notifications.Add(handle);
            OnNotReadCountChanged();
            popup.ShowAt(GetArea(), offset);
            return handle;
        }

        private static Rect GetArea()
        {
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow != null && mainWindow.IsVisible && mainWindow.WindowState == WindowState.Normal)
            {
                return new Rect(mainWindow.Left, mainWindow.Top, mainWindow.ActualWidth, mainWindow.ActualHeight);
            }
            return SystemParameters.WorkArea;
        }

        private static void OnNotReadCountChanged()
        {
            NotReadCountChanged?.Invoke(null, new AppNotificationNotRreadCountArgs());
        }
    }
}
