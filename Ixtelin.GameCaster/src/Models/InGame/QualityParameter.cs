/*
 * Pairs an action type with a capture quality value.
 */
using System;
using Ixtelin.GameCaster.Common.Capture;

namespace Ixtelin.GameCaster.Models.InGame
{
    class QualityParameter
    {
        public ActionType Type { get; set; }

        public Quality Quality { get; set; }
    }
}
