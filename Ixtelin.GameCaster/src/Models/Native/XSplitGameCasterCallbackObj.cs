/*
 * Receives callbacks from the native GameCaster library through IXSplitGameCasterCB and re-raises
 * each one as a .NET event. Each method first copies the event delegate to a local. A handler
 * removed on another thread between the null check and the call therefore cannot cause a
 * NullReferenceException. With no subscriber, a callback is dropped, apart from the logging in
 * OnStreamEvent.
 */
using System;
using XSplitGameCasterLib;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Models.Native
{
    internal class XSplitGameCasterCallbackObj : IXSplitGameCasterCB
    {
        public event EventHandler<uint> HotKeyCustom;
        public event EventHandler<OverlayCallCustomEventArgs> OverlayCallCustom;
        public event EventHandler<OverlayEventArgs> OverlayEvent;
        public event EventHandler<string> StreamBandwidthUsage;
        public event EventHandler<StreamEventArgs> StreamEvent;

        public void OnHotKeyCustom(uint HotKey)
        {
            // HotKey is passed on as the raw native code, with no mapping.
            EventHandler<uint> hotKeyCustom = this.HotKeyCustom;
            if (hotKeyCustom != null)
                hotKeyCustom((object)this, HotKey);
        }

        public void OnOverlayCallCustom(string name, string value, out string ret)
        {
            // The native caller always gets null back. The event args receive a copy of the
            // string, and their Ret has a private setter, so no handler can change this out
            // parameter.
            ret = (string)null;
            EventHandler<OverlayCallCustomEventArgs> overlayCallCustom = this.OverlayCallCustom;
            if (overlayCallCustom == null)
                return;
            overlayCallCustom((object)this, new OverlayCallCustomEventArgs(name, value, ret));
        }

        public void OnOverlayEvent(string _evet, string code, string desc)
        {
            EventHandler<OverlayEventArgs> overlayEvent = this.OverlayEvent;
            if (overlayEvent == null)
                return;
            overlayEvent((object)this, new OverlayEventArgs(_evet, code, desc));
        }

        public void OnStreamBandwidthUsage(string usage)
        {
            EventHandler<string> bandwidthUsage = this.StreamBandwidthUsage;
            if (bandwidthUsage == null)
                return;
            bandwidthUsage((object)this, usage);
        }

        /// <summary>
        /// Every stream event is logged through the FPSService singleton before dispatch, even when
        /// nobody subscribes.
        /// </summary>
        public void OnStreamEvent(string _event, string code, string desc)
        {
            SingletonBase<FPSService>.Instance.PrintLog("event: OnStreamEvent " + _event + " " + code + " " + desc, false, "OnStreamEvent", "C:\\Users\\builder\\Documents\\workspace\\Ixtelin.GameCaster\\Ixtelin.GameCaster\\Models\\Native\\XSplitGameCasterCallbackObj.cs", 53);
            EventHandler<StreamEventArgs> streamEvent = this.StreamEvent;
            if (streamEvent == null)
                return;
            // Constructing StreamEventArgs here maps the raw event name to a StreamingEventType
            // before handlers run.
            streamEvent((object)this, new StreamEventArgs(_event, code, desc));
        }
    }
}
