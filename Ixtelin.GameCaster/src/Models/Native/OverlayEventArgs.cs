/*
 * Carries an overlay event's name, code and description. The setters are protected, so subclasses
 * such as StreamEventArgs can rewrite them after the base constructor runs.
 */
using System;

namespace Ixtelin.GameCaster.Models.Native
{
    public class OverlayEventArgs : EventArgs
    {
        public OverlayEventArgs(string _event, string code, string desc)
        {
            Event = _event;
            Code = code;
            Desc = desc;
        }
        public string Event { get;protected set; }
        public string Code { get;protected set; }
        public string Desc { get;protected set; }
    }
}
