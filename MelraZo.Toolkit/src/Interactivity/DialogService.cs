using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Navigation;
using Ixtelin.Toolkit.Controls;
using Ixtelin.Toolkit.Language;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// DialogService provide a static method to show a modal Dialog.
    /// </summary>
    public static class DialogService
    {
        /// <summary>
        /// Show the settings pages in a popup dialog.
        /// </summary>
        /// <param name="pageName">the name of the setting page.</param>
        public static void ShowSettings(string pageName)
        {
            // A null or empty page name opens the general settings page.
            if (string.IsNullOrEmpty(pageName))
            {
                pageName = "Settings_General";
            }
            var dialogContent = new SettingsNotification();
            dialogContent.DefaultPage = pageName;
            // The settings view (contract "Settings") is shown inline with the SettingsNotification,
            // which tells it the page to open first; the result is ignored.
            ShowInline<SettingsNotification>("Settings", HorizontalAlignment.Center, VerticalAlignment.Center, dialogContent, null);
        }

        /// <summary>
        /// Show a dialog returns the task async version for result.
        /// </summary>
        /// <param name="contentType">The dialog content type in the unity container.</param>
        /// <param name="startupLocation">The dialog startup location.</param>
        /// <param name="notification">The notification object.</param>
        /// <returns></returns>
        public static Task<T> Show<T>(Type contentType, WindowStartupLocation startupLocation, T notification) where T : INotification
        {
            var taskCompleteSrc = new TaskCompletionSource<T>();
            // The task completes only through the close callback. It never faults, and it never
            // completes unless the dialog closes. For the windowed overload it is already complete
            // when returned, because the call blocks until the dialog closes.
            Show(contentType, startupLocation, notification, (n) => taskCompleteSrc.SetResult(n));
            return taskCompleteSrc.Task;
        }

        /// <summary>
        /// Show a dialog returns the task async version for result.
        /// </summary>
        /// <param name="contentContract">The dialog content contract in the unity container.</param>
        /// <param name="startupLocation">The dialog startup location.</param>
        /// <param name="notification">The notification object.</param>
        /// <returns></returns>
        public static Task<T> Show<T>(string contentContract, WindowStartupLocation startupLocation, T notification) where T : INotification
        {
            var taskCompleteSrc = new TaskCompletionSource<T>();
            Show(contentContract, startupLocation, notification, (n) => taskCompleteSrc.SetResult(n));
            return taskCompleteSrc.Task;
        }

        /// <summary>
        /// Show the view(WPF UserControl) in a dialog window.
        /// </summary>
        /// <param name="contentType">The dialog content type in the unity container.</param>
        /// <param name="startupLocation">The dialog startup location.</param>
        /// <param name="notification">The notification object.</param>
        /// <param name="callback">The callback method when the dialog closed.</param>
        public static void Show<T>(Type contentType, WindowStartupLocation startupLocation, T notification, Action<T> callback) where T : INotification
        {
            // A Type is turned into a contract by its full name, so it must be registered in the
            // container under that name.
            if (contentType == null)
            {
                throw new ArgumentNullException("dialogViewType");
            }

            Show(contentType.FullName, startupLocation, notification, callback);
        }

        /// <summary>
        /// Show the view(WPF UserControl) in a dialog window.
        /// </summary>
        /// <param name="contentContract">The dialog content contract in the unity container.</param>
        /// <param name="startupLocation">The dialog startup location.</param>
        /// <param name="notification">The notification object.</param>
        /// <param name="callback">The callback method when the dialog closed.</param>
        public static void Show<T>(string contentContract, WindowStartupLocation startupLocation, T notification, Action<T> callback) where T : INotification
        {
            if (notification == null)
            {
                throw new ArgumentNullException("notification");
            }

            // An empty or null title falls back to the localized app name, but only once the
            // language service is initialized; otherwise the title stays as given.
            if (string.IsNullOrEmpty(notification.Title) && LanguageService.IsInitialized)
            {
                notification.Title = LanguageService.GetText("AppName");
            }

            object content = null;
            // A null or empty contract means no custom content, so a default notification or
            // confirmation dialog is built from the notification alone.
            if (!string.IsNullOrEmpty(contentContract))
            {
                content = GetContent(contentContract);
            }

            var mainWindow = Application.Current.MainWindow;
            var dialog = GetDialog(notification, content);
            // The main window becomes the owner only once it is loaded; before that, the dialog is
            // shown unowned and the main window is neither shaded nor unshaded.
            if (mainWindow.IsLoaded)
            {
                dialog.Owner = mainWindow;
            }

            DialogInfo dialogInfo = new DialogInfo();
            dialogInfo.ContentContract = contentContract;
            dialogInfo.Notification = notification;
            // The flag is also set to true for windowed dialogs, so subscribers cannot use it to
            // tell the two kinds apart.
            dialogInfo.IsInline = true;
            dialogInfo.StartupLocation = startupLocation;

            EventHandler closeHandler = null;
            closeHandler = (s, e) =>
            {
                // The handler detaches itself first, so it runs at most once per dialog and the
                // closure releases the dialog, content and callback.
                dialog.Closed -= closeHandler;

                // Hide the dialog mode mark.
                if (mainWindow.IsLoaded && mainWindow is IDialogModeSupport)
                {
                    (mainWindow as IDialogModeSupport).CloseDialogMode();
                }

                // Both the content and its data context get a chance to release resources, content
                // first. Either, both or neither may implement IRelease.
                if (dialog.Content is IRelease)
                {
                    (dialog.Content as IRelease).Release();
                }

                if (dialog.Content is FrameworkElement)
                {
                    object context = (dialog.Content as FrameworkElement).DataContext;
                    if (context is IRelease)
                    {
                        (context as IRelease).Release();
                    }
                }

                // Intend to let controls dispose.
                dialog.Content = null;

                // Publish dialog closed event.
                EventService.GetEvent<DialogClosedEvent>()
                    .Publish(dialogInfo);

                // The callback runs last, after release, clearing the content and publishing the
                // closed event. By the time it runs, the dialog no longer holds its content.
                if (callback != null)
                {
                    callback(notification);
                }
            };

            dialog.Closed += closeHandler;

            RoutedEventHandler loadedHander = null;
            loadedHander = (s, e) =>
            {
                // Loaded can fire again if the window is reloaded; removing the handler keeps
                // Initialize and the shown event to a single run.
                dialog.RemoveHandler(FrameworkElement.LoadedEvent, loadedHander);

                if (content is IDialog)
                {
                    (content as IDialog).Initialize();
                }

                if (content is FrameworkElement
                    && (content as FrameworkElement).DataContext is IDialog)
                {
                    ((content as FrameworkElement).DataContext as IDialog).Initialize();
                }

                // Publish dialog shown event.
                EventService.GetEvent<DialogShownEvent>()
                    .Publish(dialogInfo);
            };
            dialog.AddHandler(FrameworkElement.LoadedEvent, loadedHander);

            dialog.WindowStartupLocation = startupLocation;

            // PreInitialize runs before the dialog is shown and Initialize after it is loaded.
            // Content and its data context are each called if they implement IDialog.
            if (content is IDialog)
            {
                (content as IDialog).PreInitialize();
            }

            if (content is FrameworkElement
                    && (content as FrameworkElement).DataContext is IDialog)
            {
                ((content as FrameworkElement).DataContext as IDialog).PreInitialize();
            }

            var element = dialog.Content as UIElement;
            if (element != null)
            {
                // The text tree is updated before measuring so the measured size reflects the
                // final text.
                Text.UpdateTree(element);
                // Measuring with infinite space gives the content's natural size, and the window
                // is then sized to it up front. Example: content 400x300 with 1-pixel borders
                // gives a 402x334 window, 32 of that height being the title bar.
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                if (element.IsMeasureValid)
                {
                    // Manual sizing is needed so the explicit Width and Height set next are not
                    // overridden by SizeToContent.
                    dialog.SizeToContent = SizeToContent.Manual;
                    dialog.Width = element.DesiredSize.Width + dialog.BorderThickness.Left + dialog.BorderThickness.Right;
                    dialog.Height = element.DesiredSize.Height + dialog.BorderThickness.Top + dialog.BorderThickness.Bottom + 32; // Titlebar height.
                }
            }

            // Shade the main window
            if (mainWindow.IsLoaded && mainWindow is IDialogModeSupport)
            {
                (mainWindow as IDialogModeSupport).ShowDialogMode();
            }

            // The dialog is kept out of the taskbar so only the main window appears there.
            dialog.ShowInTaskbar = false;
            // ShowDialog blocks until the dialog closes, so the close handler, and with it the
            // callback, has already run by the time this method returns.
            dialog.ShowDialog();
        }

        /// <summary>
        /// Show the view(WPF UserControl) in a inline dialog window.
        /// </summary>
        /// <param name="contentType">The dialog content type in the unity container.</param>
        /// <param name="horizontalAlignment">The horizontal alignment.</param>
        /// <param name="verticalAlignment">The vertical alignment.</param>
        /// <param name="notification">The notification object.</param>
        /// <returns></returns>
        public static Task<T> ShowInline<T>(Type contentType, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, T notification) where T : INotification
        {
            var taskCompleteSrc = new TaskCompletionSource<T>();
            // This task completes when the inline dialog closes, which happens after this method
            // has returned, so callers can await it.
            ShowInline(contentType, horizontalAlignment, verticalAlignment, notification, (n) => taskCompleteSrc.SetResult(n));

            return taskCompleteSrc.Task;
        }

        /// <summary>
        /// Show the view(WPF UserControl) in a inline dialog window.
        /// </summary>
        /// <param name="contentContract">The dialog content contract in the unity container.</param>
        /// <param name="horizontalAlignment">The horizontal alignment.</param>
        /// <param name="verticalAlignment">The vertical alignment.</param>
        /// <param name="notification">The notification object.</param>
        /// <returns></returns>
        public static Task<T> ShowInline<T>(string contentContract, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, T notification) where T : INotification
        {
            var taskCompleteSrc = new TaskCompletionSource<T>();
            // The task-returning overloads always use the default inline style.
            ShowInline(contentContract, horizontalAlignment, verticalAlignment, InlineDialogStyles.Default, notification, (n) => taskCompleteSrc.SetResult(n));

            return taskCompleteSrc.Task;
        }

        /// <summary>
        /// Show the view(WPF UserControl) in a dialog window.
        /// </summary>
        /// <param name="contentType">The dialog content type in the unity container.</param>
        /// <param name="horizontalAlignment">The horizontal alignment.</param>
        /// <param name="verticalAlignment">The vertical alignment.</param>
        /// <param name="notification">The notification object.</param>
        /// <param name="callback">The callback method when the dialog closed.</param>
        public static void ShowInline<T>(Type contentType, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, T notification, Action<T> callback) where T : INotification
        {
            if (contentType == null)
            {
                throw new ArgumentNullException("dialogViewType");
            }

            ShowInline(contentType.FullName, horizontalAlignment, verticalAlignment, InlineDialogStyles.Default, notification, callback);
        }

        /// <summary>
        /// Show the view(WPF UserControl) in a dialog window.
        /// </summary>
        /// <param name="contentContract">The dialog content contract in the unity container.</param>
        /// <param name="horizontalAlignment">The horizontal alignment.</param>
        /// <param name="verticalAlignment">The vertical alignment.</param>
        /// <param name="notification">The notification object.</param>
        /// <param name="callback">The callback method when the dialog closed.</param>
        public static void ShowInline<T>(string contentContract, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, T notification, Action<T> callback) where T : INotification
        {
            ShowInline(contentContract, horizontalAlignment, verticalAlignment, InlineDialogStyles.Default, notification, callback);
        }

        /// <summary>
        /// Show the view(WPF UserControl) in a dialog window.
        /// </summary>
        /// <param name="contentContract">The dialog content contract in the unity container.</param>
        /// <param name="horizontalAlignment">The horizontal alignment.</param>
        /// <param name="verticalAlignment">The vertical alignment.</param>
        /// <param name="dialogStyle">The inline dialog style.</param>
        /// <param name="notification">The notification object.</param>
        /// <param name="callback">The callback method when the dialog closed.</param>
        public static void ShowInline<T>(string contentContract, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, InlineDialogStyles dialogStyle, T notification, Action<T> callback) where T : INotification
        {
            if (notification == null)
            {
                throw new ArgumentNullException("notification");
            }

            if (string.IsNullOrEmpty(notification.Title) && LanguageService.IsInitialized)
            {
                notification.Title = LanguageService.GetText("AppName");
            }

            object content = null;
            if (!string.IsNullOrEmpty(contentContract))
            {
                content = GetContent(contentContract);
            }

            var mainWindow = Application.Current.MainWindow;
            var dialog = GetInlineDialog(notification, content);
            dialog.DialogStyle = dialogStyle;

            DialogInfo dialogInfo = new DialogInfo();
            dialogInfo.ContentContract = contentContract;
            dialogInfo.Notification = notification;
            dialogInfo.IsInline = true;
            dialogInfo.HorizontalAlignment = horizontalAlignment;
            dialogInfo.VerticalAlignment = verticalAlignment;
            dialogInfo.DialogStyle = dialogStyle;

            EventHandler handler = null;
            handler = (s, e) =>
            {
                dialog.Closed -= handler;

                // Hide the dialog mode mark.
                if (mainWindow is IDialogModeSupport)
                {
                    (mainWindow as IDialogModeSupport).CloseDialogMode();
                }

                if (dialog.Content is IRelease)
                {
                    (dialog.Content as IRelease).Release();
                }

                if (dialog.Content is FrameworkElement)
                {
                    object context = (dialog.Content as FrameworkElement).DataContext;
                    if (context is IRelease)
                    {
                        (context as IRelease).Release();
                    }
                }

                // Intend to let controls dispose.
                dialog.Content = null;

                // Publish dialog closed event.
                EventService.GetEvent<DialogClosedEvent>()
                    .Publish(dialogInfo);

                if (callback != null)
                {
                    callback(notification);
                }
            };

            dialog.Closed += handler;

            // Alignment is applied only when the inline dialog is a FrameworkElement; other
            // IInlineDialog implementations ignore it.
            if (dialog is FrameworkElement)
            {
                FrameworkElement element = dialog as FrameworkElement;
                element.HorizontalAlignment = horizontalAlignment;
                element.VerticalAlignment = verticalAlignment;
            }

            // Shade the main window
            if (mainWindow is IDialogModeSupport)
            {
                (mainWindow as IDialogModeSupport).ShowDialogMode();
            }

            // PreInitialize runs before Show and Initialize after it, matching the order used for
            // windowed dialogs.
            if (content is IDialog)
            {
                (content as IDialog).PreInitialize();
            }

            if (content is FrameworkElement
                    && (content as FrameworkElement).DataContext is IDialog)
            {
                ((content as FrameworkElement).DataContext as IDialog).PreInitialize();
            }

            // Unlike the windowed path, Show does not block, so Initialize and the shown event run
            // right after the dialog appears rather than from a Loaded handler.
            dialog.Show();

            if (content is IDialog)
            {
                (content as IDialog).Initialize();
            }

            if (content is FrameworkElement
                    && (content as FrameworkElement).DataContext is IDialog)
            {
                ((content as FrameworkElement).DataContext as IDialog).Initialize();
            }

            // Publish dialog shown event.
            EventService.GetEvent<DialogShownEvent>()
                .Publish(dialogInfo);
        }

        /// <summary>
        /// Get the dialog window.
        /// </summary>
        /// <param name="notification"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private static Window GetDialog(INotification notification, object content)
        {
            Window window;
            if (content != null)
            {
                var splashWindow = new CustomDialog();
                splashWindow.DataContext = notification;
                splashWindow.Title = notification.Title ?? string.Empty;
                PrepareContentForCustomDialog(notification, splashWindow, content);
                window = splashWindow;
            }
            else
            {
                window = GetDefaultDialog(notification);
            }

            return window;
        }

        /// <summary>
        /// Get the inline dialog.
        /// </summary>
        /// <param name="notification"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private static IInlineDialog GetInlineDialog(INotification notification, object content)
        {
            IInlineDialog inlineDialog = null;
            if (content != null)
            {
                var customDialog = new CustomInlineDialog();
                customDialog.DataContext = notification;
                customDialog.Title = notification.Title ?? string.Empty;
                PrepareContentForCustomInlineDialog(notification, customDialog, content);
                inlineDialog = customDialog;
            }
            else
            {
                inlineDialog = GetDefaultInlineDialog(notification);
            }

            return inlineDialog;
        }

        /// <summary>
        /// Prepare the content for custom dialog.
        /// </summary>
        /// <param name="notification">The notification object.</param>
        /// <param name="customDialog">The custom dialog window.</param>
        /// <param name="content">The custom dialog content.</param>
        private static void PrepareContentForCustomDialog(INotification notification, Window customDialog, object content)
        {
            if (content == null)
            {
                return;
            }

            customDialog.Content = content;
            // The view and its data context can each take part: both receive the notification and
            // a way to close the dialog, so either can end the interaction.
            IInteractionRequestAware interactionRequestAware = content as IInteractionRequestAware;
            if (interactionRequestAware != null)
            {
                interactionRequestAware.Notification = notification;
                interactionRequestAware.FinishInteraction = () => customDialog.Close();
            }

            if (content is FrameworkElement)
            {
                interactionRequestAware = (content as FrameworkElement).DataContext as IInteractionRequestAware;
                if (interactionRequestAware != null)
                {
                    interactionRequestAware.Notification = notification;
                    interactionRequestAware.FinishInteraction = () => customDialog.Close();
                }
            }

            // Sizes requested through SetSizeAction are content sizes. Negative values are clamped
            // to 0, and border thickness plus a 32-pixel title bar are added. Example: 300x200
            // with 2-pixel borders becomes 304x236.
            var setSizeAction = new Action<Size>(
                (size) =>
                {
                    customDialog.Width = Math.Max(0, size.Width) + customDialog.BorderThickness.Left + customDialog.BorderThickness.Right;
                    customDialog.Height = Math.Max(0, size.Height) + customDialog.BorderThickness.Top + customDialog.BorderThickness.Bottom + 32; // Titlebar height.
                });

            if (content is IDialog)
            {
                (content as IDialog).SetSizeAction = setSizeAction;
            }

            if (content is FrameworkElement)
            {
                // The content variable is reused for the data context here, so anything added
                // below sees the view model rather than the view.
                content = (content as FrameworkElement).DataContext;
                if (content is IDialog)
                {
                    (content as IDialog).SetSizeAction = setSizeAction;
                }
            }
        }

        /// <summary>
        /// Prepare the content for custom inline dialog.
        /// </summary>
        /// <param name="notification">The notification object.</param>
        /// <param name="customDialog">The custom dialog window.</param>
        /// <param name="content">The custom dialog content.</param>
        private static void PrepareContentForCustomInlineDialog(INotification notification, IInlineDialog customDialog, object content)
        {
            if (content == null)
            {
                return;
            }

            customDialog.Content = content;
            IInteractionRequestAware interactionRequestAware = content as IInteractionRequestAware;
            if (interactionRequestAware != null)
            {
                interactionRequestAware.Notification = notification;
                interactionRequestAware.FinishInteraction = () => customDialog.Close();
            }

            if (content is FrameworkElement)
            {
                interactionRequestAware = (content as FrameworkElement).DataContext as IInteractionRequestAware;
                if (interactionRequestAware != null)
                {
                    interactionRequestAware.Notification = notification;
                    interactionRequestAware.FinishInteraction = () => customDialog.Close();
                }
            }

            // Inline dialogs size their content themselves, so the requested size is passed
            // through unchanged.
            var setSizeAction = new Action<Size>(
                (size) =>
                {
                    customDialog.SetContentSize(size);
                });

            if (content is IDialog)
            {
                (content as IDialog).SetSizeAction = setSizeAction;
            }

            if (content is FrameworkElement)
            {
                content = (content as FrameworkElement).DataContext;
                if (content is IDialog)
                {
                    (content as IDialog).SetSizeAction = setSizeAction;
                }
            }
        }

        /// <summary>
        /// Get the default dialog.
        /// </summary>
        /// <param name="notification"></param>
        /// <returns></returns>
        private static Window GetDefaultDialog(INotification notification)
        {
            Window window = null;
            // Confirmations get a confirmation dialog; any other notification gets a plain
            // notification dialog.
            if (notification is IConfirmation)
            {
                window = new DefaultConfirmationDialog() { Confirmation = (IConfirmation)notification };
            }
            else
            {
                window = new DefaultNotificationDialog() { Notification = notification };
            }

            return window;
        }

        /// <summary>
        /// Get the default dialog.
        /// </summary>
        /// <param name="notification"></param>
        /// <returns></returns>
        private static IInlineDialog GetDefaultInlineDialog(INotification notification)
        {
            IInlineDialog dialog = null;
            if (notification is IConfirmation)
            {
                dialog = new DefaultConfirmationInlineDialog() { Confirmation = (IConfirmation)notification };
            }
            else
            {
                dialog = new DefaultNotificationInlineDialog() { Notification = notification };
            }

            return dialog;
        }

        /// <summary>
        /// Get the dialog content by the view contract.
        /// </summary>
        /// <param name="contract">The view FullName or a string uniquely represent the view type.</param>
        /// <returns></returns>
        private static object GetContent(string contract)
        {
            // Callers already skip null or empty contracts, so this check only guards direct use.
            if (contract == null)
            {
                throw new ArgumentNullException("dialogViewContarct");
            }

            // Resolution failures are rethrown with the contract in the message, and the container
            // error is kept as the inner exception.
            try
            {
                // The instance is resolved by name as object, so any registered view type can be
                // used as content.
                var content = IocService.GetInstance<object>(contract);
                return content;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Create DialogView failed, contract={0}", contract), ex);
            }
        }
    }
}
