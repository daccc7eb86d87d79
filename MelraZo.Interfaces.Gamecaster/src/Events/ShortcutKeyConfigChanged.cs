/*
 * Prism pub/sub event whose subscribers receive a ShortcutKeyConfig object.
 */
namespace MelraZo.Interfaces.Gamecaster.Events
{
    using Microsoft.Practices.Prism.PubSubEvents;
    using Ixtelin.GameCaster.Common.Configs;

    public class ShortcutKeyConfigChanged : PubSubEvent<ShortcutKeyConfig>
    {
    }
}
