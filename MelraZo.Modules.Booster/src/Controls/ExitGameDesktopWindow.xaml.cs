/*
 * Shows a small strip near the top edge of the screen that lets the user leave the separate game
 * desktop. MEF builds a new instance per request and passes in the boost service through the
 * importing constructor. Construction starts a delayed slide upward. Loaded sets the hotkey from
 * config and subscribes to two Prism events, and Unloaded unsubscribes from both. Hovering slides
 * the strip down to StartY and leaving slides it back to EndY. Exiting asks for confirmation
 * first, and the window closes itself when the visual desktop exit is published or the boost task
 * enters Restoring.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Interfaces.Booster;
using MelraZo.Common.Events;
using MelraZo.Interfaces.Booster.Event;

namespace MelraZo.Modules.Booster.Controls
{
    /// <summary>
    /// Window of exit game desktop when game is running in separate desktop
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ExitGameDesktopWindow : Window
    {
        #region fields

        /// <summary>
        /// If window is expaned.
        /// </summary>
        private bool _isExpanded;
        /// <summary>
        /// Set only by the importing constructor; ResetHotkey and ExistGameDesktop both call it, so
        /// the window must be built through that constructor before it loads or its button is
        /// clicked.
        /// </summary>
        private IBoostService _boostService;
        /// <summary>
        /// If the exit tip is showing 
        /// </summary>
        private bool _hasShowTip;
        private HwndSource _hwndSource;
        /// <summary>
        /// Values for Window.Top in device-independent units: at -5 only 5 units of the window sit
        /// above the screen's top edge, at -40 it is pushed 40 units above it.
        /// </summary>
        private readonly double StartY = -5;
        private readonly double EndY = -40;
        /// <summary>
        /// Guards _hasShowTip so that a second request while the confirmation dialog is open
        /// returns at once instead of opening another dialog.
        /// </summary>
        private readonly object ShowTipLock = new object();
        #endregion

        #region .Ctors

        /// <summary>
        /// Chaining to this() means InitializeComponent and the slide animation start before the
        /// service field is assigned; nothing on that path reads the service.
        /// </summary>
        [ImportingConstructor]
        public ExitGameDesktopWindow(IBoostService service)
            : this()
        {
            _boostService = service;
        }

        public ExitGameDesktopWindow()
        {
            InitializeComponent();
            SetWindowPosition();
            this.Loaded += ExitGameDesktopWindow_Loaded;
            this.Unloaded += ExitGameDesktopWindow_Unloaded;
            this.MouseEnter += ExitGameDesktopWindow_MouseEnter;
            this.MouseLeave += ExitGameDesktopWindow_MouseLeave;
        }

        void ExitGameDesktopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            // ResetHotkey is async void, so the event subscriptions below run without waiting for
            // the config to arrive.
            ResetHotkey();
            SubscribeBoostTaskStateChangedEvent();
            SubscribeGameVisualDesktopExitedEvent();
        }

        void ExitGameDesktopWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            UnSubscribeBoostTaskStateChangedEvent();
            UnSubscribeGameVisualDesktopExitedEvent();
        }

        private async void ExistGameDesktop()
        {
            lock (ShowTipLock)
            {
                if (_hasShowTip)
                {
                    return;
                }
                else
                {
                    _hasShowTip = true;
                }
            }
            var btn = MessageBoxButton.OKCancel;
            var ico = MessageBoxImage.Exclamation;
            var caption = Ixtelin.Toolkit.Language.LanguageService.GetText("Booster_Boost_ExitGameDesktop");
            var message = Ixtelin.Toolkit.Language.LanguageService.GetText("Booster_Boost_ExitGameDesktopInfo");
            // The dialog is modal and owned by this window; only OK awaits the service's exit, and
            // the flag is cleared after Cancel or after the exit completes so the dialog can be
            // shown again.
            if (MessageBox.Show(this, message, caption, btn, ico) == MessageBoxResult.OK)
            {
                await _boostService.ExitGameVisualDesk();
            }
            lock (ShowTipLock)
            {
                _hasShowTip = false;
            }
        }

        private void ExitGameDesktopWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            DoubleAnimation animation = new DoubleAnimation()
            {
                From = StartY,
                To = EndY,
                FillBehavior = FillBehavior.HoldEnd
            };
            // _isExpanded is cleared only once the slide-up finishes, not when it starts.
            animation.Completed += ((s, arg) =>
            {
                _isExpanded = false;
            });
            this.BeginAnimation(Window.TopProperty, animation);
        }

        private void ExitGameDesktopWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!_isExpanded)//When expanding, don't setting Top again.
            {
                // Removing the held animation lets Top fall back to its base value, which was set
                // to StartY at construction, before the new animation, which has no From, runs
                // toward StartY.
                this.BeginAnimation(Window.TopProperty, null);

                DoubleAnimation animation = new DoubleAnimation() { To = StartY, FillBehavior = FillBehavior.HoldEnd };
                this.BeginAnimation(Window.TopProperty, animation);
            }
        }
        /// <summary>
        /// Reset the hotkey by boost config
        /// </summary>
        private async void ResetHotkey()
        {
            // A null config or an empty hotkey string leaves hk's current value unchanged.
            var config = await _boostService.GetBoostConfig();
            if (config != null && !string.IsNullOrEmpty(config.ExitVisualDesktopHotkey))
            {
                hk.HotkeyValue = config.ExitVisualDesktopHotkey;
            }
        }

        /// <summary>
        /// Set window position when loaded
        /// </summary>
        private async void SetWindowPosition()
        {
            this.Top = StartY;
            // The window stays at StartY for one second after construction, then slides up to EndY
            // and holds there.
            await System.Threading.Tasks.Task.Delay(1000);
            DoubleAnimation animation = new DoubleAnimation()
            {
                From = StartY,
                To = EndY,
                FillBehavior = FillBehavior.HoldEnd
            };
            this.BeginAnimation(Window.TopProperty, animation);
        }

        private void StoryWindowPosition(double from, double to)
        {
            DoubleAnimation animation = new DoubleAnimation()
            {
                From = from,
                To = to,
                FillBehavior = FillBehavior.HoldEnd
            };
            this.BeginAnimation(Window.TopProperty, animation);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ExistGameDesktop();
        }
        #endregion

        #region events

        private void SubscribeGameVisualDesktopExitedEvent()
        {
            // Prism delivers this event on the UI thread; the handler still queues Close through
            // the dispatcher rather than closing during the publish.
            Common.Events.EventService.GetEvent<GameVisualDesktopExitedEvent>().Subscribe(OnGameVisualDesktopExited, ThreadOption.UIThread);
        }

        private void UnSubscribeGameVisualDesktopExitedEvent()
        {
            Common.Events.EventService.GetEvent<GameVisualDesktopExitedEvent>().Unsubscribe(OnGameVisualDesktopExited);
        }

        private void OnGameVisualDesktopExited(object e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Close();
                }));
        }

        private void SubscribeBoostTaskStateChangedEvent()
        {
            // Subscribed without a thread option, so the handler may run on the publisher's
            // thread, which is why it marshals Close to the UI thread.
            Common.Events.EventService.GetEvent<BoostTaskStateChangedEvent>().Subscribe(OnBoostTaskStateChanged);
        }

        private void UnSubscribeBoostTaskStateChangedEvent()
        {
            Common.Events.EventService.GetEvent<BoostTaskStateChangedEvent>().Unsubscribe(OnBoostTaskStateChanged);
        }

        private void OnBoostTaskStateChanged(Interfaces.Booster.Model.TaskStates e)
        {
            // Only Restoring closes the window; every other task state is ignored.
            if (e == Interfaces.Booster.Model.TaskStates.Restoring)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Close();
                }));
            }
        }

        #endregion
    }
}
