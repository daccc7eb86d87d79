/*
 * Main window that dims and locks its content for nested modal requests, stacks inline dialogs in
 * a dialog layer, and closes the topmost inline dialog when the dark backdrop is clicked outside
 * every dialog. A count of open dialog modes keeps the title and main layers disabled until every
 * ShowDialogMode has been matched by a CloseDialogMode. The window enables or disables its hosts
 * and progress tips around logout, login and shutdown. A window hook restores and activates the
 * shell when the single-instance message arrives, recording whether the request came from the
 * systray. The window publishes show, hide and state events, keeps its state and size in
 * AppConfig, and hides instead of closing unless the app is shutting down.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Practices.Prism.PubSubEvents;
using Ixtelin.Common;
using MelraZo.Common.Common;
using MelraZo.Common.Events;
using MelraZo.Common.Logging;
using MelraZo.Common.Navigation;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Toolkit.Interactivity;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Ixtelin.Toolkit.Language;
using Size = System.Windows.Size;

namespace MelraZo
{
    /// <summary>
    ///     Shell.xaml 的交互逻辑
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class Shell : Window, IDialogModeSupport, IInlineDialogSupport
    {
        #region Private Fields

        /// <summary>
        /// Nesting depth of dialog mode. It never goes below zero, and while it is positive
        /// Window_MouseUp ignores the back and forward mouse buttons.
        /// </summary>
        private int _showDialogModeCount;

        /// <summary>
        /// Set only in OnApplyTemplate, so it stays null until the template is applied; every use
        /// null-checks it.
        /// </summary>
        private Panel _titleLayer;
        private Panel _mainLayer;
        private Panel _dialogLayer;
        /// <summary>
        /// The mouse-up handler treats child 0 of the dialog layer as this rectangle and every
        /// later child as an inline dialog.
        /// </summary>
        private Rectangle _dialogBackground;

        #endregion Private Fields

        public Shell()
        {
            InitializeComponent();

            _mainLayer = MainLayer;
            _dialogLayer = DialogLayer;

            // Alpha 204 of 255 gives black at 80% opacity. The rectangle stays collapsed until the
            // first ShowDialogMode call.
            _dialogBackground = new Rectangle
                                {
                                    Fill = new SolidColorBrush(Color.FromArgb(204, 0, 0, 0)),
                                    Visibility = Visibility.Collapsed
                                };
            _dialogLayer.Children.Add(_dialogBackground);

            // Press captures the mouse, and release acts only while captured, so a backdrop click
            // must start on the rectangle. The release point is then checked against the dialogs.
            _dialogBackground.MouseLeftButtonDown += _dialogBackground_MouseLeftButtonDown;
            _dialogBackground.MouseLeftButtonUp += _dialogBackground_MouseLeftButtonUp;
        }

        #region Public Functions

        /// <summary>
        /// Calls nest: two shows move the count from 0 to 2, and both need a matching close before
        /// the backdrop hides and the layers are enabled again.
        /// </summary>
        public void ShowDialogMode()
        {
            _showDialogModeCount++;

            if (_dialogBackground != null)
            {
                if (_dialogBackground.Visibility != Visibility.Visible)
                {
                    _dialogBackground.Visibility = Visibility.Visible;
                }
            }

            if (_titleLayer != null)
            {
                if (_titleLayer.IsEnabled)
                {
                    _titleLayer.IsEnabled = false;
                }
            }

            if (_mainLayer != null)
            {
                if (_mainLayer.IsEnabled)
                {
                    _mainLayer.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// A close at count zero leaves the count at zero and still runs the restore step, so an
        /// unmatched call only makes sure the normal state is in place.
        /// </summary>
        public void CloseDialogMode()
        {
            if (_showDialogModeCount > 0)
            {
                _showDialogModeCount--;
            }
            
            if (_showDialogModeCount == 0)
            {
                if (_dialogBackground != null)
                {
                    if (_dialogBackground.Visibility != Visibility.Collapsed)
                    {
                        _dialogBackground.Visibility = Visibility.Collapsed;
                    }
                }

                if (_titleLayer != null)
                {
                    if (!_titleLayer.IsEnabled)
                    {
                        _titleLayer.IsEnabled = true;
                    }
                }

                if (_mainLayer != null)
                {
                    if (!_mainLayer.IsEnabled)
                    {
                        _mainLayer.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Content that is not a UIElement is wrapped in a ContentControl so it can sit in the
        /// panel. CloseInlineDialog finds it again through the wrapper's Content. The newest dialog
        /// is the last child, which the backdrop click treats as topmost.
        /// </summary>
        public void ShowInlineDialog(object content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            if (_dialogLayer == null)
            {
                return;
            }

            if (content is UIElement)
            {
                _dialogLayer.Children.Add(content as UIElement);
            }
            else
            {
                ContentControl temp = new ContentControl();
                temp.Content = content;
                _dialogLayer.Children.Add(temp);
            }
        }

        public void CloseInlineDialog(object content)
        {
            if (content == null)
            {
                throw new ArgumentNullException("content");
            }

            if (_dialogLayer == null)
            {
                return;
            }

            UIElement targetElement = null;
            // UIElement content is matched against children directly; other content is matched
            // only against a ContentControl child's Content. The first match in child order wins,
            // so a duplicate entry removes just one child, and removal waits until enumeration
            // ends.
            foreach (UIElement element in _dialogLayer.Children)
            {
                if (content is UIElement)
                {
                    if (element.Equals(content))
                    {
                        targetElement = element;
                        break;
                    }
                }
                else if (element is ContentControl)
                {
                    ContentControl temp = element as ContentControl;
                    if (content.Equals(temp.Content))
                    {
                        targetElement = element;
                        break;
                    }
                }
            }

            if (targetElement != null)
            {
                _dialogLayer.Children.Remove(targetElement);
            }
        }

        /// <summary>
        /// The title layer is a template part, so it can only be looked up once the template
        /// exists.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _titleLayer = GetTemplateChild("PART_TitleLayer") as Panel;
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// GetPosition(child) gives the point in the child's own coordinates, and Rect(RenderSize)
        /// starts at 0,0. For a 300x200 dialog, a release at (-10, 50) is outside. If the point
        /// falls inside any dialog, nothing closes. Otherwise only the last child is closed, and
        /// only if it implements IInlineDialog. With just the backdrop present (count 1), nothing
        /// happens.
        /// </summary>
        void _dialogBackground_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Rectangle element = sender as Rectangle;

            if (element.IsMouseCaptured)
            {
                element.ReleaseMouseCapture();

                e.Handled = true;

                int childCount = _dialogLayer.Children.Count;
                if (childCount > 1)
                {
                    bool isTryToCloseDialog = true;
                    for (int i = 1; i < childCount; i++)
                    {
                        UIElement child = _dialogLayer.Children[i];
                        Point p = e.GetPosition(child);
                        Rect rect = new Rect(child.RenderSize);

                        if (rect.Contains(p))
                        {
                            isTryToCloseDialog = false;
                            break;
                        }
                    }

                    IInlineDialog dialog = _dialogLayer.Children[childCount - 1] as IInlineDialog;
                    if (isTryToCloseDialog && dialog != null)
                    {
                        dialog.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Capture makes the release reach the rectangle even if the pointer has moved off it. The
        /// event is marked handled only when capture succeeds.
        /// </summary>
        void _dialogBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as Rectangle).CaptureMouse())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Disables the same four hosts that OnUserLoggedIn re-enables, and starts the login
        /// progress tip.
        /// </summary>
        public void OnUserLogoutStarted(object e)
        {
            FirstNavigationBarHost.IsEnabled = false;
            FirstToolbarHost.IsEnabled = false;
            SecondHeader.IsEnabled = false;
            ContentHost.IsEnabled = false;
            LoginAnimation.IsIndeterminate = true;
            LoginTip.Visibility = Visibility.Visible;
        }

        public void OnUserLoggedIn(User user)
        {
            FirstNavigationBarHost.IsEnabled = true;
            FirstToolbarHost.IsEnabled = true;
            SecondHeader.IsEnabled = true;
            ContentHost.IsEnabled = true;
            LoginAnimation.IsIndeterminate = false;
            LoginTip.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Like logout, but it swaps the login tip for the shutdown tip.
        /// </summary>
        public void OnAppShutdownStarted(object e)
        {
            FirstNavigationBarHost.IsEnabled = false;
            FirstToolbarHost.IsEnabled = false;
            SecondHeader.IsEnabled = false;
            ContentHost.IsEnabled = false;
            LoginAnimation.IsIndeterminate = false;
            LoginTip.Visibility = Visibility.Collapsed;
            ShuttingDownAnimation.IsIndeterminate = true;
            ShuttingDownTip.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The hook is attached once the window is loaded, when its native handle exists.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(HandleMessages);
        }

        private void ButtonWhitelistExit_Click(object sender, RoutedEventArgs e)
        {
            AppService.Shutdown();
        }

        /// <summary>
        /// handled is never set and the result is always zero, so every message, including this
        /// one, continues to normal processing. The trigger is recorded only for a hidden shell and
        /// before Show, so it is in place when IsVisibleChanged publishes it.
        /// </summary>
        private IntPtr HandleMessages(IntPtr handle, int message, IntPtr wParameter, IntPtr lParameter, ref bool handled)
        {
            if (message == (App.Current as App).SingleInstanceMessage)
            {
                LogService.Info("Recieved active shell message.");

                if (!IsVisible)
                {
                    ShellOpenTriggers trigger = App.WParamIsFromSystray(wParameter.ToInt32())
                                                    ? ShellOpenTriggers.Systray
                                                    : ShellOpenTriggers.External;
                    ShellData.SetOpenTrigger(this, trigger);

                    Show();
                }

                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }

                Activate();
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Showing publishes the recorded open trigger; hiding publishes a hide event and may show
        /// the systray tip.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                ShellOpenTriggers trigger = ShellData.GetOpenTrigger(this);
                EventService.GetEvent<ShellOpenEvent>().Publish(trigger);
                // The trigger is reset after publishing so a later show with no recorded cause
                // reports Other rather than a stale trigger.
                ShellData.SetOpenTrigger(this, ShellOpenTriggers.Other);
            }
            else
            {
                EventService.GetEvent<ShellHideEvent>().Publish(null);

                ShowOpenShellTip();
            }
        }

        /// <summary>
        /// The tip appears at most once, because the config flag is cleared and saved after it is
        /// shown. Any failure is logged and swallowed so hiding goes on; if the notification
        /// throws, the flag stays set and the tip is retried on the next hide.
        /// </summary>
        private void ShowOpenShellTip()
        {
            try
            {
                AppConfig config = AppConfig.Instance;

                if (!config.IsShowOpenShellFromNatasaTip)
                {
                    return;
                }

                ImageSource image = new BitmapImage(new Uri("/Images/Systray/SystrayLocation.png", UriKind.RelativeOrAbsolute));
                string title = LanguageService.GetText("Systray_ShellMinimized") ?? string.Empty;
                string body = LanguageService.GetText("Systray_OpenShellTipContent") ?? string.Empty;

                SystemNotificationService.Show(image, Stretch.Fill, title, body);

                config.IsShowOpenShellFromNatasaTip = false;
                config.Save();
            }
            catch (Exception e)
            {
                LogService.Error(string.Format("Show systray tip failed.\r\n{0}", e));
            }
        }

        /// <summary>
        /// Each state change is published and stored in AppConfig.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            EventService.GetEvent<ShellStateChangedEvent>().Publish(WindowState);
            AppConfig.Instance.ShellState = WindowState;

            LogService.Info(string.Format("Window state changed:{0}", WindowState));
        }

        /// <summary>
        /// Only stored in memory here; AppConfig is saved when the window closes.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AppConfig.Instance.ShellSize = e.NewSize;
        }

        /// <summary>
        /// XButton1 and XButton2 are the side back and forward mouse buttons. They are marked
        /// handled even when navigation cannot move, and they do nothing while dialog mode is
        /// active.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_showDialogModeCount > 0)
            {
                return;
            }

            if (e.ChangedButton == MouseButton.XButton1)
            {
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }

                e.Handled = true;
            }
            else if (e.ChangedButton == MouseButton.XButton2)
            {
                if (NavigationService.CanGoForward)
                {
                    NavigationService.GoForward();
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Outside shutdown the close is cancelled and the window only hides. Config is saved in
        /// both cases.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!AppService.IsShutdowning)
            {
                e.Cancel = true;
                Hide();
            }

            AppConfig.Instance.Save(true);
        }

        private void Window_PreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void Window_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the element's Name when one is set, otherwise its type name, and the literal
        /// "null" for a null element.
        /// </summary>
        private string GetElementName(IInputElement element)
        {
            if (element == null)
            {
                return "null";
            }

            string name = null;
            if (element is DependencyObject)
            {
                name = (element as DependencyObject).GetValue(FrameworkElement.NameProperty) as string;
            }
            if (string.IsNullOrEmpty(name))
            {
                name = element.GetType().Name;
            }

            return name;
        }

        #endregion Private Functions
    }
}
