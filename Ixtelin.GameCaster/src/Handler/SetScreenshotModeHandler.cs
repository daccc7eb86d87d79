/*
 * Handles the SetScreenshotMode command by reading the payload as a ScreenshotMode name, storing
 * it in the shared screenshot configuration and returning null.
 */
using System;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Capture;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetScreenshotModeHandler : BaseHandler
    {
        public override string Command { get { return "SetScreenshotMode"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            // Enum.TryParse here matches names case-sensitively and also accepts numeric text.
            ScreenshotMode result = ScreenshotMode.ApplyWatermarkAndOverlay;
            // A payload that does not parse falls back to ApplyWatermarkAndOverlay.
            if (!Enum.TryParse(json, out result))
                result = ScreenshotMode.ApplyWatermarkAndOverlay;

            FPSConfigManager.AllConfig.ScreenshotConfig.Mode = result;
            return null;
        }
    }
}
