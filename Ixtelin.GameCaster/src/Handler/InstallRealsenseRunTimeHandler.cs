/*
 * Handles the RealSense runtime install command. It awaits FPSService.GotoDesktop first and only
 * then starts the install, returning null.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class InstallRealsenseRunTimeHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "InstallRealsenseRunTime";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.GotoDesktop();
            // The install is called only after GotoDesktop has completed, and its outcome is not
            // reflected in the result.
            FPSService.Instance.InstallRealsenseRunTime();
            return null;
        }
    }
}
