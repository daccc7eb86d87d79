/*
 * Calls FPSConfigManager.RaiseInGameSaveConfig on a thread-pool task and returns success with no
 * payload. The pid and the payload are ignored.
 */
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SaveAllConfigToFileHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "SaveAllConfigToFile";
            }
        }
        protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                FPSConfigManager.RaiseInGameSaveConfig();
                return new Models.HandleResult(true, null);
            });
        }
    }
}
