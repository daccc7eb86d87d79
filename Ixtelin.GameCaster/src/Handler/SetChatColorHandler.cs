/*
 * Copies the name and text colors from a JSON ChatColor into the existing streaming chat color
 * config, leaving that ChatColor object in place.
 */
using System.ComponentModel.Composition;
using Ixtelin.GameCaster.Common.Serializer;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.GameCaster.Handler;
using Ixtelin.GameCaster.Models;

namespace Ixtelin.GameCaster.Handler
{
    [Export(typeof(IHandler))]
    class SetChatColorHandler : BaseHandler
    {
        public override string Command { get { return "SetChatColor"; } }

        protected override HandleResult DoExecute(int pid, string json)
        {
            var chatColor = JsonHelper.JsonDeserialize<ChatColor>(json);
            // Failed deserialization returns a failed result; a successful copy returns null
            // rather than a result.
            if (chatColor == null)
                return new HandleResult(false, null);

            var config = FPSConfigManager.AllConfig.StreamingConfig;
            config.ChatColor.NameColor = chatColor.NameColor;
            config.ChatColor.TextColor = chatColor.TextColor;

            return null;
        }
    }
}
