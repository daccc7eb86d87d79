/*
 * Reports rig initialization by calling FPSService.RIGInitlized on a thread-pool task, ignoring
 * the pid and the payload.
 */
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class RIGInitlizedHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "RIGInitlized";
            }
        }
        protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run<Models.HandleResult>(() =>
            {
                FPSService.Instance.RIGInitlized();
                // The command's result is null on every run.
                return (Models.HandleResult)null;
            });
        }
    }
}
