/*
 * Restores the hotkey part of the shared FPSConfigManager.AllConfig by calling
 * AllConfig.RestoreHotkeyConfig. It then applies the resulting shortcut config through InGameProxy
 * and returns that config.
 */
using System;
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Configs;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class RestoreHotkeyConfigHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "RestoreHotkeyConfig";
            }
        }
        /// <summary>
        /// This overrides ExecuteAsync itself rather than DoExecuteAsync, so this body is the whole
        /// handling of the command.
        /// </summary>
        async public override Task<Models.HandleResult> ExecuteAsync(int pid, string json)
        {
            // Watching is switched off only around the restore call. It is switched back on before
            // the apply step runs.
            InGameProxy.Instance.WatchShortcutConfig = false;
            AllConfig.RestoreHotkeyConfig(FPSConfigManager.AllConfig);
            InGameProxy.Instance.WatchShortcutConfig = true;
            await InGameProxy.Instance.ApplyShortcutConfig(FPSConfigManager.AllConfig.ShortcutKeyConfig);
            return new Models.HandleResult(true, FPSConfigManager.AllConfig.ShortcutKeyConfig);
        }
    }
}
