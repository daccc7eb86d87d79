/*
 * Carries the data for a path-editing dialog raised through a Prism interaction request: a title,
 * content, the common config and a default path.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Ixtelin.GameCaster.Common.Configs;

namespace MelraZo.Modules.Gamecaster.INotifications
{
    public class EditPathNotification : INotification
    {
        public object Content { get; set; }

        public string Title { get; set; }

        public CommonConfig CommonConfig { get; set; }
        public string DefaultPath { get; set; }
    }
}
