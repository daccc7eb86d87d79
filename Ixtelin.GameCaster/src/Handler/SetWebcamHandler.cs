/*
 * Selects a webcam by matching a JSON Webcam against the configured webcam list and storing the
 * match's index, then reapplies the webcam through the service.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Device;
using Ixtelin.GameCaster.Common.Configs;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetWebcamHandler : BaseHandler
    {
        public override string Command { get { return "SetWebcam"; } }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            var webcam = JsonHelper.JsonDeserialize<Webcam>(json);
            if (webcam == null) return new HandleResult(false, null);

            WebcamConfig webcamConfig = FPSConfigManager.AllConfig.WebcamConfig;
            // A match needs both Key and Value to be equal, and the first such entry is taken; no
            // match returns a failed result and leaves the selection unchanged.
            Webcam finder = webcamConfig.Webcams.FirstOrDefault(m => m.Key == webcam.Key && m.Value == webcam.Value);
            if (finder == null) return new HandleResult(false, null);
            // For example, with three webcams where the second one matches, selectedIndex becomes
            // 1.
            int selectedIndex = webcamConfig.Webcams.IndexOf(finder);
            FPSConfigManager.AllConfig.WebcamConfig.SelectedWebcamIndex = selectedIndex;
            await FPSService.Instance.ApplyWebcamAsync();
            return new HandleResult(true, null);
        }

    }
}
