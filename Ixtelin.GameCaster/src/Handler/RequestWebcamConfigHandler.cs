/*
 * Fetches the webcam list from FPSService and hands it to InGameProxy.SendWebcamConfigAsync. It
 * then reports success without a payload.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class RequestWebcamConfigHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "RequestWebcamConfig";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            var webcams = await FPSService.Instance.GetWebcamsAsync();
            // The list is fetched first, so the config sent here is built from the freshly fetched
            // webcams.
            await InGameProxy.Instance.SendWebcamConfigAsync(webcams);
            return new Models.HandleResult(true, null);
        }
    }
}
