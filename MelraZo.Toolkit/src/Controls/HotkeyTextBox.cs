using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtelin.Common.Hotkey;
using MelraZo.Toolkit.Converters;

namespace MelraZo.Toolkit.Controls
{
    /// <summary>
    /// A text box that takes the key combination pressed in it instead of text: HotkeyValue holds it
    /// as HotkeyService writes hotkeys ("modifiers+virtual-key"), the box shows it as "Ctrl + Alt + B".
    /// A lone modifier key is not a hotkey and is not taken.
    /// </summary>
    public class HotkeyTextBox : TextBox
    {
        public static readonly DependencyProperty HotkeyValueProperty = DependencyProperty.Register(
            "HotkeyValue", typeof(string), typeof(HotkeyTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHotkeyValueChanged));

        public HotkeyTextBox()
        {
            IsReadOnly = true;
            IsReadOnlyCaretVisible = false;
            IsUndoEnabled = false;
            InputMethod.SetIsInputMethodEnabled(this, false);
        }

        public string HotkeyValue
        {
            get { return (string)GetValue(HotkeyValueProperty); }
            set { SetValue(HotkeyValueProperty, value); }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            e.Handled = true;
            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LWin:
                case Key.RWin:
                case Key.ImeProcessed:
                case Key.DeadCharProcessed:
                    return;
                case Key.Tab:
                    if (Keyboard.Modifiers == ModifierKeys.None || Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        // Tab keeps moving the focus.
                        e.Handled = false;
                        return;
                    }
                    break;
            }

            HotkeyValue = HotkeyService.TransferToString(Keyboard.Modifiers, key);
        }

        private static void OnHotkeyValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var textBox = (HotkeyTextBox)obj;
            textBox.Text = new HotKeyConverter().Convert((string)e.NewValue);
        }
    }
}
