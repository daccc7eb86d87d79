using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The inline dialog of a confirmation without a content view: OK sets Confirmed, Cancel and
    /// closing leave it false.
    /// </summary>
    public class DefaultConfirmationInlineDialog : CustomInlineDialog
    {
        private IConfirmation _confirmation;

        public IConfirmation Confirmation
        {
            get { return _confirmation; }
            set
            {
                _confirmation = value;
                Title = value?.Title ?? string.Empty;
                Content = DefaultDialogContent.Create(value, true, Close);
            }
        }
    }
}
