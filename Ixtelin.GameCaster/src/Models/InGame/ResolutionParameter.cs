/*
 * Pairs an action type with a capture resolution value.
 */
using System;
using Ixtelin.GameCaster.Common.Capture;

namespace Ixtelin.GameCaster.Models.InGame
{
    class ResolutionParameter
    {
        public ActionType Type { get; set; }

        public Resolution Resolution { get; set; }
    }
}
