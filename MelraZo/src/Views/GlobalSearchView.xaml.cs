/*
 * A collapsible search box that widens from 42 to 250 pixels when opened and shrinks back when
 * closed. Outside design mode it gets its view model from the IoC container and gives it Close as
 * the close callback. Open and Close flip _isOpen, restamp _openCode, attach or detach a
 * window-wide mouse handler, switch visibility and start a width storyboard. Focus loss, Escape
 * and clicks outside the control and its popup border all lead to Close. Focus entering the popup
 * border leads to Open.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using MelraZo.Common;
using MelraZo.ViewModels;
using Ixtelin.Toolkit.Common;
using Ixtelin.Toolkit.Controls;

namespace MelraZo.Views
{
    /// <summary>
    /// Interaction logic for GlobalSearchView.xaml
    /// </summary>
    public partial class GlobalSearchView : UserControl
    {
        /// <summary>
        /// Tick stamp set by every Open and Close. Open compares it after its delay so that an open
        /// interrupted during the animation does not reveal the text box.
        /// </summary>
        private Int64 _openCode;
        /// <summary>
        /// Both Open and Close return early when already in the requested state, so the window
        /// mouse handler is attached at most once per open.
        /// </summary>
        private Boolean _isOpen;

        public GlobalSearchView()
        {
            this.InitializeComponent();

            if (!DesignerHelper.IsDesignMode)
            {
                var viewModel = Common.Common.IocService.GetInstance<GlobalSearchViewModel>();
                viewModel.CloseSearchAction = Close;
                this.DataContext = viewModel;
            }

            // Starts collapsed at the same 42 width that the close animation targets.
            TextBoxKey.Visibility = Visibility.Collapsed;
            this.Width = 42;
        }

        //移开全试搜索控件则关闭搜索对话框
        private void UserControl_IsKeyboardFocusWithinChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            // Closes only when IsFocusedEx finds no focus in this control, the popup border or the
            // text box with its context menu.
            if (!IsFocusedEx() && _isOpen)
            {
                Close();
            }
        }

        //弹出对话框
        private void PopupBorder_IsKeyboardFocusWithinChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsFocusedEx())
            {
                //如果菜单、搜索框和对话框没有焦点
                if (_isOpen)
                {
                    Close();
                }
            }
            else if (!_isOpen)
            {
                Open();
            }
        }

        //点击按钮打开对话框
        private void ButtonOpen_Click(Object sender, RoutedEventArgs e)
        {
            Open();
        }

        //点击搜索按钮
        private void ButtonSearch_Click(Object sender, RoutedEventArgs e)
        {
        }

        //清除搜索条件
        private void ButtonClear_Click(Object sender, RoutedEventArgs e)
        {
            TextBoxKey.Focus();
            TextBoxKey.Text = String.Empty;
        }

        //搜索框上录入的按键事件
        private void TextBoxKey_PreviewKeyDown(Object sender, KeyEventArgs e)
        {
            var viewModel = this.DataContext as GlobalSearchViewModel;

            //ESC 按键：关闭对话框
            if (e.Key == Key.Escape)
            {
                Close();
                e.Handled = true;
            }
            //方向键上：上一个选择
            else if (e.Key == Key.Up)
            {
                viewModel.SelectPrevious();
                e.Handled = true;
            }
            //方向键下：下一个选择
            else if (e.Key == Key.Down)
            {
                viewModel.SelectNext();
                e.Handled = true;
            }
            //回车
            else if (e.Key == Key.Return)
            {
                // A selected index of 0 or more runs that selection. Otherwise the detail command
                // runs only if CanExecute allows it. Return is marked handled in either case.
                if (viewModel.SelectedIndex >= 0)
                {
                    //如果有选择某个结果，则定位到这个结果
                    viewModel.ExecuteCurrentSelection();
                }
                else if (viewModel.NavigateToDetailCommand.CanExecute(null))
                {
                    //如果没有选择某个结果，则定位到详细页面
                    viewModel.NavigateToDetailCommand.Execute(null);
                }
                e.Handled = true;
            }
        }

        //窗口上点击鼠标事件
        private void Window_PreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            //点击超过该控件，则关闭该控件
            var p = e.GetPosition(this);
            // Hit test in this control's own coordinates. For example, a width of 250 and height
            // of 30 gives Rect(0,0,250,30). Only on a miss, while the popup is open, is the popup
            // border tested too.
            var r = new Rect(0, 0, this.ActualWidth, this.ActualHeight);
            var flag = r.Contains(p);
            if (!flag && Popup.GetIsOpen(Root))
            {
                //但是如果点击命中对话框，则无法关闭对话框
                var p2 = e.GetPosition(PopupBorder);
                var r2 = new Rect(0, 0, PopupBorder.ActualWidth, PopupBorder.ActualHeight);
                flag = r2.Contains(p2);
            }
            if (!flag)
            {
                Close();
            }
        }

        /// <summary>
        /// True when keyboard focus is within this control or the popup border, or when the text
        /// box is focused while the focused element is a context menu.
        /// </summary>
        private Boolean IsFocusedEx()
        {
            if (this.IsKeyboardFocusWithin)
            {
                return true;
            }

            if (PopupBorder.IsKeyboardFocusWithin)
            {
                return true;
            }

            if (TextBoxKey.IsFocused && Keyboard.FocusedElement is ContextMenu)
            {
                return true;
            }

            return false;
        }

        private async void Open()
        {
            if (_isOpen)
            {
                return;
            }

            _isOpen = true;
            var openCode = _openCode = DateTime.Now.Ticks;
            // Detached again in Close. The _isOpen guards keep the subscribe and unsubscribe calls
            // paired.
            Window.GetWindow(this).PreviewMouseLeftButtonDown += Window_PreviewMouseLeftButtonDown;
            Root.Visibility = Visibility.Visible;
            ActiveBackground.Visibility = Visibility.Visible;
            Keyboard.Focus(this.ButtonSearch);
            ButtonOpen.Visibility = Visibility.Collapsed;

            var ani = CreateOpenAnimation();
            this.Sprite().Start(ani);

            // Waits as long as the 200 ms open animation.
            await Task.Delay(200);

            //动画结束后检查是否能显示文本框
            if (openCode == _openCode)
            {
                TextBoxKey.Visibility = Visibility.Visible;
                Keyboard.Focus(this.TextBoxKey);
            }
        }

        private void Close()
        {
            if (!_isOpen)
            {
                return;
            }

            _isOpen = false;
            _openCode = DateTime.Now.Ticks;
            Window.GetWindow(this).PreviewMouseLeftButtonDown -= Window_PreviewMouseLeftButtonDown;
            ButtonOpen.Visibility = Visibility.Visible;
            // Focus moves to the open button only if it was inside the search area, so a close
            // caused by clicking elsewhere leaves focus where it went.
            if (IsFocusedEx())
            {
                Keyboard.Focus(this.ButtonOpen);
            }
            Root.Visibility = Visibility.Collapsed;
            ActiveBackground.Visibility = Visibility.Collapsed;
            // SetCurrentValue clears the text without replacing any binding on Text.
            this.TextBoxKey.SetCurrentValue(TextBox.TextProperty, String.Empty);
            TextBoxKey.Visibility = Visibility.Collapsed;

            this.Sprite().Start(CreateCloseAnimation());
        }

        /// <summary>
        /// Animates this control's Width to 250 over 200 ms with circle easing. With no From value,
        /// it starts at the current width, even mid-close.
        /// </summary>
        private Storyboard CreateOpenAnimation()
        {
            var sb = new Storyboard();
            var animated = new DoubleAnimation();
            Storyboard.SetTargetProperty(animated, new PropertyPath("(0)", FrameworkElement.WidthProperty));
            Storyboard.SetTarget(animated, this);
            animated.To = 250;
            animated.Duration = TimeSpan.FromMilliseconds(200);
            animated.EasingFunction = new CircleEase();
            sb.Children.Add(animated);
            return sb;
        }

        /// <summary>
        /// Same as the open animation but targets the collapsed width of 42.
        /// </summary>
        private Storyboard CreateCloseAnimation()
        {
            var sb = new Storyboard();
            var animated = new DoubleAnimation();
            Storyboard.SetTargetProperty(animated, new PropertyPath("(0)", FrameworkElement.WidthProperty));
            Storyboard.SetTarget(animated, this);
            animated.To = 42;
            animated.Duration = TimeSpan.FromMilliseconds(200);
            animated.EasingFunction = new CircleEase();
            sb.Children.Add(animated);
            return sb;
        }
    }
}
