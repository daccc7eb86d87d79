using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// Published by DialogService once a dialog is shown.
    /// </summary>
    public class DialogShownEvent : PubSubEvent<DialogInfo>
    {
    }
}
