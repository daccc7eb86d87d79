/*
 * Opens the webcam through XSplitGameCasterEx, then applies it through FPSService. It returns null
 * whether or not either step succeeds.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class OpenWebcamHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "OpenWebcam";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            try
            {
                await XSplitGameCasterEx.Instance.OpenWebcamAsyncEx();
                // ApplyWebcamAsync starts only after the open has finished. A false result ends
                // the command early with the same null result.
                if (!(await FPSService.Instance.ApplyWebcamAsync()))
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                // Exceptions from either step are logged with their full text instead of being
                // passed on.
                FPSService.Instance.PrintLog($"OpenWebcam Ex:{e}");
            }
            return null;
        }
    }
}
