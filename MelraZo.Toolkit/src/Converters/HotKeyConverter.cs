using System.Collections.Generic;
using System.Windows.Input;
using Ixtelin.Common.Hotkey;

namespace MelraZo.Toolkit.Converters
{
    /// <summary>
    /// Turns a hotkey as HotkeyService writes it ("modifiers+virtual-key") into the text shown to
    /// the user, e.g. "6+67" into "Ctrl + Shift + C"; a value that names no key gives "".
    /// </summary>
    public class HotKeyConverter
    {
        public string Convert(string hotkeyValue)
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
