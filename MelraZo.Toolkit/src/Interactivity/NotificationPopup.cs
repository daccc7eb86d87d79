/*
 * Builds a transparent, topmost window that does not take focus, wraps the content in a bordered
 * grid, and hands Notification and its own guarded Close to the content view and to its view model
 * when either is IInteractionRequestAware. ShowAt must follow the constructor: it shows the
 * window, lays it out to learn its size, places it, starts the timer and only then calls
 * Initialize on the view and view model. Once the window has closed, Close ignores further calls,
 * and closing stops the timer and releases the view and view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Common.Common;
using MelraZo.Common.Navigation;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The small borderless window AppNotificationService and SystemNotificationService pop up.
    /// It shows the content view of the contract (or the notification's title and text), runs the
    /// click callback on a click and closes (marking the notification IsCloseByClick), finishes the
    /// interaction on its close button, closes after AutoCloseSeconds (IsAutoClose; not while the
    /// mouse is over it), and then runs the close callback.
    /// </summary>
    internal class NotificationPopup : Window, IInteractionRequestAware
    {
        /// <summary>
        /// With the default IsAutoClose, a popup the mouse never enters closes 6 seconds after
        /// ShowAt starts the timer.
        /// </summary>
        public const int AutoCloseSeconds = 6;

        private readonly object _content;
        /// <summary>
        /// Null when isAutoClose is false, so every use of it is null-conditional.
        /// </summary>
        private readonly DispatcherTimer _autoCloseTimer;
        private readonly bool _isClickEnabled;
        /// <summary>
        /// Set in OnClosed; after that, Close ignores calls from the timer, the close button or a
        /// held FinishInteraction.
        /// </summary>
        private bool _isClosed;

        public NotificationPopup(object content, INotification notification,
            bool isClickEnabled, bool isShowCloseButton, bool isAutoClose)
        {
            Notification = notification;
            // This is the handle callers get when neither the view nor its view model is
            // IInteractionRequestAware; it binds to the guarded Close below.
            FinishInteraction = Close;
            _content = content;
            _isClickEnabled = isClickEnabled;

            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            Topmost = true;
            SizeToContent = SizeToContent.WidthAndHeight;
            Background = Brushes.Transparent;
            // WPF allows AllowsTransparency only with WindowStyle.None, set above, and throws
            // otherwise; ShowActivated false leaves the focus in the window the user is working
            // in.
            AllowsTransparency = true;

            var layout = new Grid();
            // Content that is not a UIElement, including null when no contract was given, falls
            // back to the notification's title and text.
            layout.Children.Add(content as UIElement ?? CreateDefaultContent(notification));
            if (isShowCloseButton)
            {
                var closeButton = new Button
                {
                    Content = "\u2715",
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Padding = new Thickness(4, 0, 4, 0)
                };
                // The handle is looked up at click time, after PrepareContent has run, so an
                // IInteractionRequestAware view model finishes with whatever FinishInteraction it
                // holds then.
                closeButton.Click += (s, e) => InteractionHandle.FinishInteraction();
                layout.Children.Add(closeButton);
            }
            Content = new Border
            {
                Child = layout,
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Gray,
                Background = SystemColors.WindowBrush,
                MinWidth = 280
            };

            // The view and its DataContext are both prepared because either may be
            // IInteractionRequestAware; views that set DataContext in their importing constructor
            // already have it by now.
            PrepareContent(content);
            PrepareContent((content as FrameworkElement)?.DataContext);

            if (isAutoClose)
            {
                _autoCloseTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(AutoCloseSeconds) };
                _autoCloseTimer.Tick += (s, e) => Close();
                // Hovering pauses the countdown; leaving restarts the full interval, because
                // DispatcherTimer.Start counts from the moment it is called.
                MouseEnter += (s, e) => _autoCloseTimer.Stop();
                MouseLeave += (s, e) => _autoCloseTimer.Start();
            }
        }

        public INotification Notification { get; set; }

        /// <summary>
        /// What the callers hold: the content view's view model or the content view when it is
        /// IInteractionRequestAware (both are handed Notification and FinishInteraction = Close),
        /// else this popup.
        /// </summary>
        public IInteractionRequestAware InteractionHandle
        {
            get
            {
                // The view model wins over the view, and the view wins over this popup.
                return (_content as FrameworkElement)?.DataContext as IInteractionRequestAware
                    ?? _content as IInteractionRequestAware
                    ?? this;
            }
        }

        public Action FinishInteraction { get; set; }

        /// <summary>
        /// Raised on a click when IsClickEnabled.
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// offsetFromBottom lifts the popup above those already shown. Example: with a work area
        /// whose right edge is 1920 and bottom is 1040, a 300 by 100 popup with offset 0 lands at
        /// Left 1610 and Top 930.
        /// </summary>
        public void ShowAt(Rect area, double offsetFromBottom)
        {
            Show();
            // Before this layout pass, ActualWidth and ActualHeight are still 0, so the position
            // would be wrong.
            UpdateLayout();
            Left = area.Right - ActualWidth - 10;
            Top = area.Bottom - ActualHeight - 10 - offsetFromBottom;
            _autoCloseTimer?.Start();

            // Initialize runs only once the window is visible and placed.
            Initialize(_content);
            Initialize((_content as FrameworkElement)?.DataContext);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // A release already handled by a child, such as a button, does not count as a click on
            // the popup.
            if (e.Handled || !_isClickEnabled) return;

            Clicked?.Invoke(this, EventArgs.Empty);
            var appNotification = Notification as AppNotification;
            // The flag is set before Close so that the close callback can tell a click from every
            // other way of closing.
            if (appNotification != null) appNotification.IsCloseByClick = true;
            var systemNotification = Notification as SystemNotification;
            if (systemNotification != null) systemNotification.IsCloseByClick = true;
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            _isClosed = true;
            _autoCloseTimer?.Stop();
            (_content as IRelease)?.Release();
            ((_content as FrameworkElement)?.DataContext as IRelease)?.Release();
            // base.OnClosed raises Closed, so the service's close callback runs after the timer
            // has stopped and the view and view model have been released.
            base.OnClosed(e);
        }

        public new void Close()
        {
            if (_isClosed) return;
            base.Close();
        }

        private void PrepareContent(object target)
        {
            var aware = target as IInteractionRequestAware;
            if (aware != null)
            {
                aware.Notification = Notification;
                // This is the guarded Close, so content may call FinishInteraction even after the
                // popup has closed by itself.
                aware.FinishInteraction = Close;
            }
        }

        /// <summary>
        /// A null target, or one that implements neither interface, is skipped.
        /// </summary>
        private static void Initialize(object target)
        {
            (target as IAppNotification)?.Initialize();
            (target as ISystemNotification)?.Initialize();
        }

        /// <summary>
        /// A null Title or Content shows empty text, and non-string Content shows its ToString. The
        /// 64 by 64 image sits left of the text only for an ImageSystemNotification whose Image is
        /// set.
        /// </summary>
        private static UIElement CreateDefaultContent(INotification notification)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(12) };
            var imageNotification = notification as ImageSystemNotification;
            if (imageNotification != null && imageNotification.Image != null)
            {
                panel.Children.Add(new Image
                {
                    Source = imageNotification.Image,
                    Stretch = imageNotification.ImageStretch,
                    Width = 64,
                    Height = 64,
                    Margin = new Thickness(0, 0, 12, 0)
                });
            }

            var texts = new StackPanel { MaxWidth = 320 };
            texts.Children.Add(new TextBlock { Text = notification.Title ?? string.Empty, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            texts.Children.Add(new TextBlock { Text = notification.Content == null ? string.Empty : notification.Content.ToString(), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) });
            panel.Children.Add(texts);
            return panel;
        }
    }
}
