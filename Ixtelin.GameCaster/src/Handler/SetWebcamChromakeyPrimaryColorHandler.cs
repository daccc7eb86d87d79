/*
 * Sets the webcam chroma key primary color from the request string and reapplies the webcam.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Device;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetWebcamChromakeyPrimaryColorHandler : BaseHandler
    {
        public override string Command { get { return "SetWebcamChromakeyPrimaryColor"; } }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            PrimaryColor primaryColor;
            // Enum.TryParse accepts a member name in matching case or a numeric string, and a
            // number outside the defined members still parses and is stored; anything else returns
            // null before any change.
            if (!Enum.TryParse(json, out primaryColor))
                return null;
            FPSConfigManager.AllConfig.WebcamConfig.ChromakeyPrimaryColor = primaryColor;
            await FPSService.Instance.ApplyWebcamAsync();
            return null;
        }

    }
}
