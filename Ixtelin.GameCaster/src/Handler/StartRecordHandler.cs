/*
 * Handles "StartRecord". It resolves the game for the given process id and asks FPSService to
 * start recording it, using the TriggerType read from the payload.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class StartRecordHandler : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "StartRecord";
            }
        }
        #endregion

        /// <summary>
        /// Overrides ExecuteAsync itself and uses IsBusy as a guard, so a call made while another
        /// is still awaiting returns failure at once. IsBusy is set after the payload is parsed. It
        /// is cleared both on the no-window return and after StartRecordingAsync completes. The
        /// data carries the StartRecordingResult, and only Success counts as success.
        /// </summary>
        public override async Task<Ixtelin.GameCaster.Models.HandleResult> ExecuteAsync(int pid, string json)
        {
            if (IsBusy)
                return new HandleResult(false, null);

            TriggerType triggerType = JsonHelper.JsonDeserialize<TriggerType>(json);

            IsBusy = true;
            XsplitGame xsplitGame = await SingletonBase<XSplitGameCasterEx>.Instance.GetXsplitGame(pid);

            if (xsplitGame == null || string.IsNullOrEmpty(xsplitGame.wndname))
            {
                IsBusy = false;
                return new HandleResult(false, null);
            }

            var recordRet = await SingletonBase<FPSService>.Instance.StartRecordingAsync(xsplitGame, triggerType);
            IsBusy = false;

            return new HandleResult(recordRet == StartRecordingResult.Success, recordRet);
        }
    }
}
