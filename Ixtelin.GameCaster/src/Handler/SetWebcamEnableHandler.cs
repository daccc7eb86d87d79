/*
 * Sets whether the webcam is enabled, without reapplying the webcam, and returns null.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Models.InGame;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetWebcamEnableHandler : BaseHandler
    {
        public override string Command { get { return "SetWebcamEnable"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            bool isEnable;
            // The parse result is not checked; a failed parse sets the out value to false, so any
            // unparseable input disables the webcam.
            bool.TryParse(json, out isEnable);
            FPSConfigManager.AllConfig.WebcamConfig.IsEnable = isEnable;
            return null;
        }

    }
}
