/*
 * Sends the shortcut key configuration through InGameProxy and also returns it directly.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class RequestShortcutKeyConfigHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "RequestShortcutKeyConfig";
            }
        }
        async protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            await InGameProxy.Instance.SendShortcutKeyConfigAsync();
            // The returned config is read from FPSConfigManager.AllConfig only after the send has
            // finished.
            return new Models.HandleResult(true, FPSConfigManager.AllConfig.ShortcutKeyConfig);
        }
    }
}
