/*
 * A dialog view model that collects a description for a Twitter post and returns it through the
 * notification that opened it. OnNotificationChanged caches the share client from that
 * notification, and PublishCommand depends on it. Publishing makes sure the client is logged in,
 * trying a login if not, then sets IsOk, ResultDesc and ShareClient and closes. Cancel closes
 * without setting any result.
 */
using System;
using System.ComponentModel.Composition;
using MelraZo.Common.Navigation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using Microsoft.Practices.Prism.Commands;
using MelraZo.Interfaces.Account;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// NonShared means each dialog gets a fresh instance with an empty Description.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UploadToTwitterViewModel : DialogBase
    {
        /// <summary>
        /// Supplied by the incoming notification; used and returned by ExecutePublishCommand.
        /// </summary>
        private IShareClient _shareClient;
        /// <summary>
        /// Null whenever the selected media is not a VideoFileInfo.
        /// </summary>
        Interfaces.Gamecaster.Modes.MediaFileInfo _fileInfo;

        /// <summary>
        /// newValue must be an UploadToTwitterNotification, because n is dereferenced without a
        /// check.
        /// </summary>
        protected override void OnNotificationChanged(INotification oldValue, INotification newValue)
        {
            var n = newValue as UploadToTwitterNotification;
            _fileInfo = n.SelectedMedia as Interfaces.Gamecaster.Modes.VideoFileInfo;
            _shareClient = n.ShareClient;
        }

        #region DescriptionPropertyName

        /// <summary>
        /// The <see cref="Description" /> property's name.
        /// </summary>
        public const string DescriptionPropertyName = "Description";

        private string _Description;

        /// <summary>
        /// Sets and gets the Description property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Description
        {
            get
            {
                return _Description;
            }

            set
            {
                // Equal values return early, so no PropertyChanged fires for a no-op write.
                if (_Description == value)
                {
                    return;
                }

                _Description = value;
                OnPropertyChanged(DescriptionPropertyName);
            }
        }

        #endregion

        #region CancelCommand

        private DelegateCommand _CancelCommand;

        public DelegateCommand CancelCommand
        {
            get
            {
                // Lazily built once and cached, so bindings always see one instance.
                return _CancelCommand
                    ?? (_CancelCommand = new DelegateCommand(ExecuteCancelCommand));
            }
        }

        /// <summary>
        /// Ends the dialog and leaves the notification's result fields as they were.
        /// </summary>
        private void ExecuteCancelCommand()
        {
            FinishInteraction();
        }
        #endregion

        #region PublishCommand

        private DelegateCommand _PublishCommand;

        public DelegateCommand PublishCommand
        {
            get
            {
                return _PublishCommand
                    ?? (_PublishCommand = new DelegateCommand(ExecutePublishCommand));
            }
        }

        /// <summary>
        /// A login is attempted only when IsLogin reports false.
        /// </summary>
        private async void ExecutePublishCommand()
        {
            if (! await _shareClient.IsLogin())
            {
                if (! await _shareClient.Login())
                {
                    // Login did not succeed: nothing is written and the dialog remains open.
                    return;
                }
            }

            // The results must be set before FinishInteraction so they are present when the
            // interaction ends.
            var notification = Notification as UploadToTwitterNotification;
            notification.IsOk = true;
            notification.ResultDesc = Description;
            notification.ShareClient = _shareClient;
            FinishInteraction();
        }
        #endregion

      
    }
}
