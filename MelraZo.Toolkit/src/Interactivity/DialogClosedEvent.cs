using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// Published by DialogService once a dialog is closed.
    /// </summary>
    public class DialogClosedEvent : PubSubEvent<DialogInfo>
    {
    }
}
