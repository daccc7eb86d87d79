/*
 * A dialog view model that gathers a title, description and category for a YouTube upload and
 * returns them through the notification that opened it. OnNotificationChanged caches the share
 * client and the selected video, and prefills Title from the video's name. PublishCommand makes
 * sure the client is logged in, logging in if needed. It then copies all three fields and the
 * client onto the notification and closes. CancelCommand closes without writing any result.
 */
using System;
using System.ComponentModel.Composition;
using MelraZo.Common.Navigation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Gamecaster.Modes;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// NonShared gives each dialog its own instance, so Title, Description and Category start fresh
    /// every time.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UploadToYoutubeViewModel : DialogBase
    {
        /// <summary>
        /// Comes from the incoming notification; ExecutePublishCommand logs it in if needed and
        /// returns it.
        /// </summary>
        private IShareClient _shareClient;
        /// <summary>
        /// Null when the selected media is not a VideoFileInfo; in that case Title is not
        /// prefilled.
        /// </summary>
        private VideoFileInfo _fileInfo;

        /// <summary>
        /// newValue must be an UploadToYoutubeNotification, since n is used directly after the
        /// cast.
        /// </summary>
        protected override void OnNotificationChanged(INotification oldValue, INotification newValue)
        {
            var n = newValue as UploadToYoutubeNotification;
            _fileInfo = n.SelectedMedia as VideoFileInfo;
            _shareClient = n.ShareClient;

            // When the media is a video, for example one named "clip", Title starts as "clip" and
            // the user can edit it; otherwise Title keeps its previous value.
            if (_fileInfo != null)
                Title = _fileInfo.Name;
        }

        #region CategoryPropertyName

        /// <summary>
        /// The <see cref="Category" /> property's name.
        /// </summary>
        public const string CategoryPropertyName = "Category";

        /// <summary>
        /// Category starts with this default value and is sent as ResultCategory unless the user
        /// changes it.
        /// </summary>
        private string _Category = "20";

        /// <summary>
        /// Sets and gets the Category property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Category
        {
            get
            {
                return _Category;
            }

            set
            {
                // Writing the same category again raises no PropertyChanged.
                if (_Category == value)
                {
                    return;
                }

                _Category = value;
                OnPropertyChanged(CategoryPropertyName);
            }
        }

        #endregion

        #region TitlePropertyName

        /// <summary>
        /// The <see cref="Title" /> property's name.
        /// </summary>
        public const string TitlePropertyName = "Title";

        private string _Title;

        /// <summary>
        /// Sets and gets the Title property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Title
        {
            get
            {
                return _Title;
            }

            set
            {
                // Skips the notification when the title does not change, including when the
                // prefill sets the same name again.
                if (_Title == value)
                {
                    return;
                }

                _Title = value;
                OnPropertyChanged(TitlePropertyName);
            }
        }

        #endregion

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
                // Equal values return early, so bindings are not refreshed for no-op writes.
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
                // Created on first access and reused afterwards.
                return _CancelCommand
                    ?? (_CancelCommand = new DelegateCommand(ExecuteCancelCommand));
            }
        }

        /// <summary>
        /// Closes the dialog and leaves IsOk and the result fields untouched.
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
        /// Login is attempted only when IsLogin returns false; a failed login aborts before
        /// anything is written.
        /// </summary>
        private async void ExecutePublishCommand()
        {
            if (!await _shareClient.IsLogin())
            {
                if (!await _shareClient.Login())
                {
                    // The dialog stays open with no results set, so the user can retry or cancel.
                    return;
                }
            }

            // Every result field is set before FinishInteraction, so the caller sees a complete
            // set as the interaction ends.
            var notification = Notification as UploadToYoutubeNotification;
            notification.IsOk = true;
            notification.ShareClient = _shareClient;
            notification.ResultCategory = Category;
            notification.ResultTitlte = Title;
            notification.ResultDesc = Description;
            FinishInteraction();
        }
        #endregion

       
    }
}
