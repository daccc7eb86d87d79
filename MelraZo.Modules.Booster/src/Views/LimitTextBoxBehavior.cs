/*
 * Behavior for a TextBox bound to a TweakItem. OnAttached hooks key and focus handlers on the box,
 * and OnDetaching unhooks them. While the category is Numeric, keystrokes other than digits are
 * blocked. Focusing the box also marks its item as selected for tweaking.
 */
using Ixtelin.Toolkit.Language;
using MelraZo.Interfaces.Booster.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;


namespace MelraZo.Modules.Booster.Views
{
    public class LimitTextBoxBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Registered under the name "InputTextLimitCategory". The default is Numeric, so the key
        /// filter is active unless XAML sets another category.
        /// </summary>
        public static readonly DependencyProperty InputTextCategoryProperty = DependencyProperty.Register("InputTextLimitCategory", typeof(InputTextLimitCategory), typeof(LimitTextBoxBehavior), new PropertyMetadata(InputTextLimitCategory.Numeric));
        public InputTextLimitCategory InputTextLimitCategory
        {
            get { return (InputTextLimitCategory)GetValue(InputTextCategoryProperty); }
            set { SetValue(InputTextCategoryProperty, value); }
        }

        private string _defaultValue = LanguageService.GetText("Booster_Tweak_Customize");

        /// <summary>
        /// Holds the attached box so that OnDetaching unsubscribes from the same instance that
        /// OnAttached subscribed to.
        /// </summary>
        private TextBox that;

        protected override void OnAttached()
        {
            base.OnAttached();
            that = AssociatedObject;
            that.PreviewKeyDown += OnPreviewKeyDown;
            that.LostKeyboardFocus += that_LostFocus;
            that.GotKeyboardFocus += that_GotFocus;
        }

        private void On_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            that.PreviewKeyDown -= this.OnPreviewKeyDown;
            that.LostKeyboardFocus -= that_LostFocus;
            that.GotKeyboardFocus -= that_GotFocus;
        }

        private void that_GotFocus(object sender, RoutedEventArgs e)
        {
            // The DataContext must be a TweakItem. Otherwise the cast yields null and setting
            // IsSelectedForTweak throws.
            that.TextChanged -= On_TextChanged;
            (that.DataContext as TweakItem).IsSelectedForTweak = true;
        }


        private void that_LostFocus(object sender, RoutedEventArgs e)
        {
            // Pairs with the removal in that_GotFocus, so the handler is subscribed only while the
            // box lacks keyboard focus.
            that.TextChanged += On_TextChanged;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {

            // Any other category leaves every key unfiltered.
            if (this.InputTextLimitCategory == InputTextLimitCategory.Numeric)
            {
                // Only top-row digits, keypad digits and Backspace get through. For example,
                // Key.A, Delete, Tab and the arrow keys are marked handled and never reach the
                // box.
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Back)
                {
                    e.Handled = false;
                }
                else
                    e.Handled = true;

            }
        }
    }
}
