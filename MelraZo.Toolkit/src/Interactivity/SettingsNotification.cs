using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The notification of the settings dialog: DefaultPage is the settings page it opens on.
    /// </summary>
    public class SettingsNotification : Notification
    {
        public string DefaultPage { get; set; }
    }
}
