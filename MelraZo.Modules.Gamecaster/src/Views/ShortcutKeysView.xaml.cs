/*
 * Code-behind for the shortcut keys settings. It hooks the main window's activation, deactivation
 * and resize events and its own mouse moves, and in each of these it re-sets or clears DataContext
 * to rebuild the bindings to ShortcutKeysViewModel. It also registers the view model's hotkey
 * check with HotKeyValidationRule. Release undoes every subscription; until it runs, the main
 * window and the validation rule keep references to this view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using MelraZo.Modules.Gamecaster.ViewModels;
using MelraZo.Common.Common;
using System.Windows.Input;
using MelraZo.Toolkit.Controls;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Toolkit.ValidationRules;
using Ixtelin.GameCaster.Common;

namespace MelraZo.Modules.Gamecaster.Views
{
    /// <summary>
    /// Interaction logic for ShortcutKeysView.xaml
    /// </summary>
    [Export("Gamecaster_ShortcutKeys")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ShortcutKeysView : UserControl, IRelease
    {
        ShortcutKeysViewModel _vm = null;
        /// <summary>
        /// Used only by MainWindow_Deactivated to run the rebinding a second time.
        /// </summary>
        DelayExecuter delayExecuter = new DelayExecuter(1500);
        public ShortcutKeysView()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public ShortcutKeysView(ShortcutKeysViewModel vm) : this()
        {
            DataContext = _vm = vm;

            Application.Current.MainWindow.Activated += MainWindow_Activated;
            Application.Current.MainWindow.Deactivated += MainWindow_Deactivated;
            Application.Current.MainWindow.SizeChanged += MainWindow_SizeChanged;
            this.PreviewMouseMove += ShortcutKeysView_PreviewMouseMove;
            HotKeyValidationRule.AddFunc(
                vm.GamecasterCommonVM.CheckHotkey);
        }

        private void ShortcutKeysView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Restores the view model after deactivation left DataContext null; assigning the same
            // object again changes nothing.
            DataContext = _vm;
        }

        private void MainWindow_Activated(object sender, EventArgs e)
        {
            DataContext = _vm;
        }

        /// <summary>
        /// Time of the last handled resize; skipped resizes do not update it.
        /// </summary>
        DateTime? lastSizeChangedTime = null;
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Throttles rebinding: if a resize is handled at 0 s, one at 1.0 s is skipped and one
            // at 2.0 s is handled.
            if (lastSizeChangedTime != null && DateTime.Now - lastSizeChangedTime < TimeSpan.FromSeconds(1.5))
            {
                return;
            }

            lastSizeChangedTime = DateTime.Now;
            // Setting null and then the view model makes every binding in the view re-evaluate.
            DataContext = null;
            DataContext = _vm;
        }

        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            Action temp = ()=>
            {
                // sender is the main window, the only window this handler is attached to.
                Window w = sender as Window;
                if (w.IsVisible && w.WindowState != WindowState.Minimized)
                {
                    DataContext = null;
                    DataContext = _vm;
                }
                else
                {
                    // While the window is hidden or minimized the view stays unbound until
                    // Activated or a mouse move restores the view model.
                    DataContext = null;
                }
            };
            temp();
            delayExecuter.Execute(()=> { 
                temp(); 
            }, null, true);
        }

        private void txtShowHideOverlay_GotFocus(object sender, RoutedEventArgs e)
        {
           
        }

        private void txtShowHideOverlay_LostFocus(object sender, RoutedEventArgs e)
        {
          
        }

        private void txtHotKey_LostFocus(object sender, RoutedEventArgs e)
        {
            
        }

        private void txtHotkey_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Focusing the grid takes focus away from any text box inside it.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Grid).Focusable = true;
            (sender as Grid).Focus();
        }

       

        private void btnRestoreHotkey_Click(object sender, RoutedEventArgs e)
        {
            // Rebinds to whatever DataContext is current, so the hotkey fields read their values
            // from it again.
            object tmp = DataContext;
            DataContext = null;
            DataContext = tmp;
        }

        public void Release()
        {
            Application.Current.MainWindow.Activated -= MainWindow_Activated;
            Application.Current.MainWindow.Deactivated -= MainWindow_Deactivated;
            Application.Current.MainWindow.SizeChanged -= MainWindow_SizeChanged;
            this.PreviewMouseMove -= ShortcutKeysView_PreviewMouseMove;
            // Removes the same method delegate added in the constructor, so GamecasterCommonVM
            // must still be the same instance.
            HotKeyValidationRule.RemoveFunc(
                _vm.GamecasterCommonVM.CheckHotkey);
        }
    }
}
