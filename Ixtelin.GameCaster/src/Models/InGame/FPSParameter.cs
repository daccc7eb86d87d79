/*
 * Pairs an action type with a frames-per-second value.
 */
using System;

namespace Ixtelin.GameCaster.Models.InGame
{
    class FPSParameter
    {
        public ActionType Type { get; set; }
        public int FPS { get; set; }
    }
}
