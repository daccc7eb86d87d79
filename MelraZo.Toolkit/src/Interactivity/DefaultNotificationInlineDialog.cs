using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The inline dialog of a notification without a content view: its title, its content and OK.
    /// </summary>
    public class DefaultNotificationInlineDialog : CustomInlineDialog
    {
        private INotification _notification;

        public INotification Notification
        {
            get { return _notification; }
            set
            {
                _notification = value;
                Title = value?.Title ?? string.Empty;
                Content = DefaultDialogContent.Create(value, false, Close);
            }
        }
    }
}
