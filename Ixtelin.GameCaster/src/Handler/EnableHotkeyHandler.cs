/*
 * Turns the hotkey feature on or off from a boolean payload. The work runs on a thread-pool task,
 * and the command yields a null result on every path.
 */
using System.Threading.Tasks;
using Ixtelin.GameCaster.Common;
using Ixtelin.GameCaster.Common.Serializer;
using System.ComponentModel.Composition;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class EnableHotkeyHandler:BaseHandler
    {
        public override string Command
        {
            get
            {
                return "EnableHotkey";
            }
        }
        protected override Task<Models.HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                Models.HandleResult result = null;
                bool enable = false;
                // bool.TryParse accepts only "true" or "false", in any case and with surrounding
                // spaces. Anything else, such as "1", leaves hotkeys untouched.
                if (!bool.TryParse(json, out enable))
                {
                    return null;
                }
                FPSService.Instance.EnableHotkey(enable);
                return result;
            });
        }
    }
}
