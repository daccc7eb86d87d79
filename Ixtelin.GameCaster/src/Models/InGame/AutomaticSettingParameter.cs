/*
 * Pairs an action type with a flag for automatic mode.
 */
using System;

namespace Ixtelin.GameCaster.Models.InGame
{
    class AutomaticSettingParameter
    {
        public ActionType Type { get; set; }
        public bool IsAutomatic { get; set; }
    }
}
