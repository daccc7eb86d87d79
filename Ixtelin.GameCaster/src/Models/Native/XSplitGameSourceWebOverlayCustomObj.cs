/*
 * Forwards each web overlay frame from the native media library to FrameCB subscribers, passing
 * the native frame object itself. With no subscriber the frame is ignored.
 */
using System;
using VHMediaCOMLib;

namespace Ixtelin.GameCaster.Models.Native
{
    internal class XSplitGameSourceWebOverlayCustomObj : IXSplitGameSourceWebOverlayCustom
    {
        public event EventHandler<IXSplitGameSourceWebOverlayFrame> FrameCB;

        public void OnFrame(IXSplitGameSourceWebOverlayFrame frame)
        {
            EventHandler<IXSplitGameSourceWebOverlayFrame> frameCb = this.FrameCB;
            if (frameCb == null)
                return;
            frameCb((object)this, frame);
        }
    }
}
