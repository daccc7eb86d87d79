/*
 * Turns webcam chroma keying on or off and reapplies the webcam through the service.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;
using Ixtelin.GameCaster.Common;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetWebcamChromakeyEnableHandler : BaseHandler
    {
        public override string Command { get { return "SetWebcamChromakeyEnable"; } }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            HandleResult result = null;
            bool isChromakeyEnable;
            if (!bool.TryParse(json, out isChromakeyEnable)) return result;
            FPSConfigManager.AllConfig.WebcamConfig.IsChromakeyEnable = isChromakeyEnable;
            // Enabling chroma key switches Realsense off, so this handler never leaves both on;
            // disabling it leaves Realsense alone.
            if (isChromakeyEnable)
                FPSConfigManager.AllConfig.WebcamConfig.IsRealsenseEnable = false;
            // The apply call comes after both flags are set, so it sees the final pair.
            await FPSService.Instance.ApplyWebcamAsync();
            return result;
        }

    }
}
