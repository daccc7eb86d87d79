/*
 * Pairs an action type with the name of an encoder.
 */
using System;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Models.InGame
{
    class EncoderParameter
    {
        public ActionType Type { get; set; }
        public string EncoderName { get; set; }
    }
}
