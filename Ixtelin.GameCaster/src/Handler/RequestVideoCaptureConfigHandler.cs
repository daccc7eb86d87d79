/*
 * Asks InGameProxy to send the video capture configuration and reports success with a null
 * payload. The pid and the payload are not read.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class RequestVideoCaptureConfigHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "RequestVideoCaptureConfig";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            await InGameProxy.Instance.SendVideoCaptureConfigAsync();
            return new Models.HandleResult(true, null);
        }
    }
}
