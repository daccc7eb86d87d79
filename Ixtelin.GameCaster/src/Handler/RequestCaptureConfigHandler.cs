/*
 * Sends the screenshot configuration and then the video capture configuration through InGameProxy.
 * It reports success with no payload.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class RequestCaptureConfigHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "RequestCaptureConfig";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            await InGameProxy.Instance.SendScreenshotConfigAsync();
            // This send is awaited after the screenshot send, so the two sends never run at the
            // same time.
            await InGameProxy.Instance.SendVideoCaptureConfigAsync();
            return new Models.HandleResult(true, null);
        }
    }
}
