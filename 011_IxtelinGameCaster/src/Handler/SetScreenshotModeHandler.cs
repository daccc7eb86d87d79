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
            ScreenshotMode result = ScreenshotMode.ApplyWatermarkAndOverlay;
            // On a failed parse TryParse leaves result as default(ScreenshotMode), and the line
            // below stores that, overwriting the assignment made in this branch.
            if (!Enum.TryParse(json, out result))
                FPSConfigManager.AllConfig.ScreenshotConfig.Mode = ScreenshotMode.ApplyWatermarkAndOverlay;

            FPSConfigManager.AllConfig.ScreenshotConfig.Mode = result;
            return null;
        }
    }
}
