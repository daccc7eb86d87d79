/*
 * Handles the RealSense help-page command. It awaits FPSService.GotoDesktop first and only then
 * navigates, returning null.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class NavigateRealsenseQAWebHandler : BaseHandler
    {
        public override string Command
        {
            get
            {
                return "NavigateRealsenseQAWeb";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            await FPSService.Instance.GotoDesktop();
            // Navigation is called only after GotoDesktop has completed, and its outcome is not
            // reflected in the result.
            FPSService.Instance.NavigateRealsenseQAWeb();
            return null;
        }
    }
}
