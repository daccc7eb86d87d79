/*
 * Carries a custom overlay call's name, value and return text. All three are set once in the
 * constructor and cannot be changed from outside afterwards.
 */
using System;

namespace Ixtelin.GameCaster.Models.Native
{
    class OverlayCallCustomEventArgs : EventArgs
    {
        public OverlayCallCustomEventArgs(string name, string value, string ret)
        {
            Name = name;
            Value = value;
            Ret = ret;
        }
        public string Name { get; private set; }
        public string Value { get;private set; }
        public string Ret { get;private set; }
    }
}
