using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Common;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// Pops up notifications in the bottom right corner of the screen's work area, above the
    /// taskbar, whether the main window is shown or not.
    /// </summary>
    public static class SystemNotificationService
    {
        private static readonly List<NotificationPopup> _popups = new List<NotificationPopup>();

        /// <summary>
        /// Shows the content view exported under the contract (the notification's title and text
        /// when the contract is empty). The callbacks get the notification on a click and once it
        /// is closed. The result is the content's view model (or the content view) when it is
        /// IInteractionRequestAware, else the popup; its FinishInteraction closes the popup.
        /// </summary>
        public static IInteractionRequestAware Show<T>(string contentContract, T notification, Action<T> clickCallback = null, Action<T> closeCallback = null) where T : SystemNotification
        {
            if (notification == null) throw new ArgumentNullException("notification");

            object content = string.IsNullOrEmpty(contentContract) ? null : IocService.GetInstance<object>(contentContract);
            var popup = new NotificationPopup(content, notification, notification.IsClickEnabled,
                notification.IsShowCloseButton, notification.IsAutoClose);
            popup.Clicked += (s, e) => clickCallback?.Invoke(notification);
            popup.Closed += (s, e) =>
            {
                _popups.Remove(popup);
                closeCallback?.Invoke(notification);
            };

            double offset = _popups.Sum(p => p.ActualHeight + 10);
            _popups.Add(popup);
            popup.ShowAt(SystemParameters.WorkArea, offset);
            return popup.InteractionHandle;
        }

        /// <summary>
        /// Shows a title and a text.
        /// </summary>
        public static IInteractionRequestAware Show(string title, string content, Action<SystemNotification> clickCallback, Action<SystemNotification> closeCallback)
        {
            return Show(null, new SystemNotification { Title = title, Content = content }, clickCallback, closeCallback);
        }

        /// <summary>
        /// Shows an image beside a title and a text.
        /// </summary>
        public static IInteractionRequestAware Show(ImageSource image, Stretch stretch, string title, string content)
        {
            return Show<ImageSystemNotification>(null, new ImageSystemNotification { Image = image, ImageStretch = stretch, Title = title, Content = content });
        }
    }
}
