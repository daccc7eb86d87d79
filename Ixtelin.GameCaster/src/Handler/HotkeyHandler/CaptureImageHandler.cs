/*
 * Handles the capture-image hotkey by finding the game for the sending process id and having the
 * FPS service capture it as a hotkey-triggered shot.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Models;
using Ixtelin.GameCaster.Models;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Handler.HotkeyHandler
{
    [Export(typeof(IHandler))]
    class CaptureImageHandler : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "KeyPressed_CaptureImage";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // The screenshot is taken of the game that sent the key.
            XsplitGame xsplitGame = await SingletonBase<XSplitGameCasterEx>.Instance.GetXsplitGame(pid);
            var result = await SingletonBase<FPSService>.Instance.CaptureImageAsync(xsplitGame, TriggerType.Hotkey);
            // IsSuccess is true only for CaptureResult.Success, but the result is returned as Data
            // in every case, so callers can still see which failure occurred.
            return new HandleResult(result == CaptureResult.Success, result);
        }
        #endregion
    }
}
