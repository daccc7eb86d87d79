/*
 * Handles "SetWebcamTransparency" by writing the parsed value into the shared webcam config.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;
using System.Net.Http;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetWebcamTransparencyHandler : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "SetWebcamTransparency";
            }
        }

        protected override HandleResult DoExecute(int pid, string json)
        {
            int transparency;
            // The payload is a bare integer string, not a JSON object. "75" stores 75 and returns
            // success. "abc" or "" returns failure and leaves the config untouched. A parsed value
            // is stored as is.
            if (!int.TryParse(json, out transparency))
                return new HandleResult(false, null);

            FPSConfigManager.AllConfig.WebcamConfig.Transparency = transparency;

            return new HandleResult(true, null);
        }

        #endregion
    }
}
