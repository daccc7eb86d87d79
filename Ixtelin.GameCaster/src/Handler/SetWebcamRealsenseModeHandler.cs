/*
 * Turns Realsense mode on or off for the webcam and reapplies the webcam through the service.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetWebcamRealsenseModeHandler : BaseHandler
    {
        public override string Command { get { return "SetWebcamRealsenseMode"; } }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            bool isEnable;
            if (!bool.TryParse(json, out isEnable))
                return new HandleResult(false, null);
            FPSConfigManager.AllConfig.WebcamConfig.IsRealsenseEnable = isEnable;
            // Enabling Realsense switches chroma key off, the mirror of SetWebcamChromakeyEnable;
            // disabling it leaves chroma key as it was.
            if (isEnable)
                FPSConfigManager.AllConfig.WebcamConfig.IsChromakeyEnable = false;
            await FPSService.Instance.ApplyWebcamAsync();

            // The result carries the new Realsense state as its payload, next to the success flag.
            return new HandleResult(true, isEnable);
        }

    }
}
