using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtelin.Common.Hotkey;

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
            textBox.Text = ToDisplayText((string)e.NewValue);
        }

        private static string ToDisplayText(string hotkeyValue)
        {
            var hotkey = HotkeyService.TransferToHotkey(hotkeyValue);
            if (hotkey.Item2 == Key.None)
            {
                return string.Empty;
            }

            var parts = new List<string>();
            if ((hotkey.Item1 & ModifierKeys.Control) != 0) parts.Add("Ctrl");
            if ((hotkey.Item1 & ModifierKeys.Alt) != 0) parts.Add("Alt");
            if ((hotkey.Item1 & ModifierKeys.Shift) != 0) parts.Add("Shift");
            if ((hotkey.Item1 & ModifierKeys.Windows) != 0) parts.Add("Win");
            parts.Add(new KeyConverter().ConvertToInvariantString(hotkey.Item2));
            return string.Join(" + ", parts);
        }
    }
}
