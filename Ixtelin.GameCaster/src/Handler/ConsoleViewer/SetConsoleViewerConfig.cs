/*
 * Serves SetConsoleViewerConfig by deserializing the payload into a ConsoleViewerConfig and
 * assigning it to FPSConfigManager.AllConfig on a thread-pool task. Nothing here saves the config
 * or checks its fields.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Configs;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Models;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Models;
using System.Net.Http;

namespace Ixtelin.GameCaster.Handler.ConsoleViewer
{
    [Export(typeof(IHandler))]
    class SetConsoleViewerConfig : BaseHandler
    {
        #region Properties

        public override string Command
        {
            get
            {
                return "SetConsoleViewerConfig";
            }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // The caller gets null after the assignment, so success and failure look the same. An
            // exception from the deserializer faults the returned task instead.
            return Task.Run<HandleResult>(() =>
            {
                // Replaces the whole console-viewer config with the deserialized object. Whatever
                // the deserializer returns for bad JSON is stored too.
                var consoleCfg = JsonHelper.JsonDeserialize<ConsoleViewerConfig>(json);
                FPSConfigManager.AllConfig.ConsoleViewerConfig = consoleCfg;

                return (HandleResult)null;
            });
        }
        #endregion
    }
}
