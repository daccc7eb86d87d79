using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The dialog window of a notification without a content view: its content and OK.
    /// </summary>
    public class DefaultNotificationDialog : CustomDialog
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
