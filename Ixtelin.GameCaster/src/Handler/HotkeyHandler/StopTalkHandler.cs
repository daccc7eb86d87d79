/*
 * Handles the "KeyPressed_StopTalk" push-to-talk key. When the shared common config has
 * IsPressToTalk on, it clears RecordMic and then awaits FPSService.ApplyMicrophoneAsync so the new
 * setting takes effect. When IsPressToTalk is off, it only logs that the key was ignored. Both
 * paths return null rather than a HandleResult.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Models;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Handler.HotkeyHandler
{
    [Export(typeof(IHandler))]
    class StopTalkHandler : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "KeyPressed_StopTalk";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            if (!FPSConfigManager.AllConfig.CommonConfig.IsPressToTalk)
            {
                SingletonBase<FPSService>.Instance.PrintLog("KeyPressed_StopTalk Ignore");
                return null;
            }

            FPSConfigManager.AllConfig.CommonConfig.RecordMic = false;
            await SingletonBase<FPSService>.Instance.ApplyMicrophoneAsync();
            return null;          
        }
        #endregion
    }
}
