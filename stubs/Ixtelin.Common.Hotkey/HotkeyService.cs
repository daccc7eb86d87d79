// Stands in for the maker's Ixtelin.Common.Hotkey (HotkeyService, Hotkey), which no registry serves.
// Hotkeys are stored as "modifiers+virtual-key" (Win32 MOD_ALT=1, MOD_CONTROL=2, MOD_SHIFT=4, MOD_WIN=8,
// the same values as WPF ModifierKeys), registered with user32 RegisterHotKey on the window of the given
// HwndSource; WM_HOTKEY raises HotKeyDown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;

namespace Ixtelin.Common.Hotkey
{
    /// <summary>
    /// A key with its modifiers.
    /// </summary>
    public class Hotkey
    {
        public ModifierKeys ModifierKeys { get; set; }

        public Key Key { get; set; }

        public Hotkey(ModifierKeys modifierKeys, Key key)
        {
            ModifierKeys = modifierKeys;
            Key = key;
        }
    }

    /// <summary>
    /// Registers global hotkeys for one window.
    /// </summary>
    public class HotkeyService
    {
        private const int WM_HOTKEY = 0x0312;
        private const uint MOD_NOREPEAT = 0x4000;

        private readonly HwndSource source;
        private readonly Dictionary<int, Hotkey> registered = new Dictionary<int, Hotkey>();
        private int nextId = 0x1000;

        public event EventHandler<Hotkey> HotKeyDown;

        public HotkeyService(HwndSource source)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            this.source.AddHook(WndProc);
        }

        /// <summary>
        /// Registers a stored hotkey ("modifiers+virtual-key"). Returns false when the text holds no key or
        /// Windows refuses it (e.g. taken by another program); with throwOnFail the refusal throws instead.
        /// </summary>
        public bool RegisterHotkey(string hotkey, bool throwOnFail)
        {
            var parsed = TransferToHotkey(hotkey);
            if (parsed.Item2 == Key.None)
            {
                return false;
            }

            int id = nextId++;
            if (!RegisterHotKey(source.Handle, id, (uint)parsed.Item1 | MOD_NOREPEAT, (uint)KeyInterop.VirtualKeyFromKey(parsed.Item2)))
            {
                int error = Marshal.GetLastWin32Error();
                if (throwOnFail)
                {
                    throw new InvalidOperationException(string.Format("RegisterHotKey {0} failed: {1}", hotkey, error));
                }
                return false;
            }

            registered[id] = new Hotkey(parsed.Item1, parsed.Item2);
            return true;
        }

        public void UnregisterAllHotkey()
        {
            foreach (int id in registered.Keys)
            {
                UnregisterHotKey(source.Handle, id);
            }
            registered.Clear();
        }

        /// <summary>
        /// "modifiers+virtual-key", e.g. Ctrl+Alt+B is "3+66".
        /// </summary>
        public static string TransferToString(ModifierKeys modifierKeys, Key key)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}+{1}", (int)modifierKeys, KeyInterop.VirtualKeyFromKey(key));
        }

        /// <summary>
        /// Reads "modifiers+virtual-key"; text that cannot be read gives (None, None).
        /// </summary>
        public static Tuple<ModifierKeys, Key> TransferToHotkey(string hotkey)
        {
            int modifiers, vk;
            string[] parts = (hotkey ?? string.Empty).Split('+');
            if (parts.Length != 2
                || !int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out modifiers)
                || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out vk))
            {
                return new Tuple<ModifierKeys, Key>(ModifierKeys.None, Key.None);
            }

            return new Tuple<ModifierKeys, Key>((ModifierKeys)modifiers, KeyInterop.KeyFromVirtualKey(vk));
        }

        public static bool IsSameKey(string hotkey, ModifierKeys modifierKeys, Key key)
        {
            if (string.IsNullOrEmpty(hotkey))
            {
                return false;
            }

            var parsed = TransferToHotkey(hotkey);
            return parsed.Item1 == modifierKeys && parsed.Item2 == key;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            Hotkey hotkey;
            if (msg == WM_HOTKEY && registered.TryGetValue(wParam.ToInt32(), out hotkey))
            {
                handled = true;
                HotKeyDown?.Invoke(this, hotkey);
            }
            return IntPtr.Zero;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);
    }
}
