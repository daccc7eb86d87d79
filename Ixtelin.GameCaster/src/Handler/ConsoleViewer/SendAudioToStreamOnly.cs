/*
 * Serves SendAudioToStreamOnly by parsing the payload as a boolean and passing it to the
 * FPSService singleton. It answers null on every path.
 */
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Models;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster.Handler.ConsoleViewer
{
    [Export(typeof(IHandler))]
    class SendAudioToStreamOnly : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "SendAudioToStreamOnly";
            }
        }

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // bool.TryParse ignores case and surrounding whitespace, so " True " sets flag to
            // true.
            bool flag = false;
            // The payload must be "true" or "false". Other text is ignored and nothing changes.
            if (!bool.TryParse(json, out flag))
            {
                return null;
            }
            await SingletonBase<FPSService>.Instance.SendAudioToStreamOnlyAsync(flag);
            return null;
        }
        #endregion
    }
}
