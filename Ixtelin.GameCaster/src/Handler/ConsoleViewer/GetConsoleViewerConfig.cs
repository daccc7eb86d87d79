/*
 * Serves GetConsoleViewerConfig by reading the console-viewer section of
 * FPSConfigManager.AllConfig on a thread-pool task and returning it with success set.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;
using System.Net.Http;

namespace Ixtelin.GameCaster.Handler.ConsoleViewer
{
    [Export(typeof(IHandler))]
    class GetConsoleViewerConfig : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "GetConsoleViewerConfig";
            }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // Returns the live config object from AllConfig, not a copy made here.
            return Task.Run<HandleResult>(()=> {
                // Success is true even when ConsoleViewerConfig is null, since nothing checks it.
                // SetConsoleViewerConfig assigns a new object, so a reference returned here does
                // not pick up later sets.
                return new HandleResult(true, FPSConfigManager.AllConfig.ConsoleViewerConfig);
            });
        }
        #endregion
    }
}
