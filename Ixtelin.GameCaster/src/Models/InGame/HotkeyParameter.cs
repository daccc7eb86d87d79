/*
 * Pairs a hotkey type with its key, given as a string.
 */
using System;

namespace Ixtelin.GameCaster.Models.InGame
{
    class HotkeyParameter
    {
        public HotkeyType Type { get; set; }

        public string Key { get; set; }  
    }
}
