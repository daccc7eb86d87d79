/*
 * Tracks uploads in progress for a single shared dialog view model. Each incoming
 * UploadingNotification adds its UploadingObject to UploadingObjects, unless one with the same
 * file path and platform is already listed. It then starts the upload and shows at most one
 * persistent app notification per platform. When an object's CurrentProgress reaches 100, or the
 * user stops it, RemoveObject takes it off the list. It then closes the platform's app
 * notification once no objects of that platform remain, and finishes the dialog when the list is
 * empty. Each upload's completion callback shows an auto-closing system notification with the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using MelraZo.Common.Navigation;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using MelraZo.Toolkit.Interactivity;
using Ixtelin.Toolkit.Controls;
using Ixtelin.Toolkit.Language;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Collections.ObjectModel;
using MelraZo.Interfaces.Gamecaster.Modes;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Shared makes every import use this one instance, so UploadingObjects and the per-platform
    /// notification handles persist across dialog openings.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class UploadingViewModel : DialogBase
    {
        /// <summary>
        /// A non-null handle means that platform's "uploading" notification is currently shown;
        /// RemoveObject finishes it and resets the field to null.
        /// </summary>
        IInteractionRequestAware _facebookNotificationResult;
        IInteractionRequestAware _youtubeNotificationResult;
        IInteractionRequestAware _twitterNotificationResult;

        #region UploadingObjectsPropertyName
        /// <summary>
        /// The <see cref="UploadingObjects" /> property's name.
        /// </summary>
        public const string UploadingObjectsPropertyName = "UploadingObjects";

        /// <summary>
        /// Starts as an empty collection, so lookups and Add never run against null.
        /// </summary>
        private ObservableCollection<UploadingObject> _UploadingObjects = new ObservableCollection<UploadingObject>();

        /// <summary>
        /// Sets and gets the UploadingObjects property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<UploadingObject> UploadingObjects
        {
            get
            {
                return _UploadingObjects;
            }

            set
            {
                if (_UploadingObjects == value)
                {
                    return;
                }

                _UploadingObjects = value;
                OnPropertyChanged(UploadingObjectsPropertyName);
            }
        }
        #endregion

        /// <summary>
        /// Null notifications and notifications without an UploadingObject are ignored.
        /// </summary>
        protected override void OnNotificationChanged(INotification oldValue, INotification newValue)
        {
            var notification = newValue as UploadingNotification;
            if (notification == null || notification.UploadingObject == null)
                return;

            // Duplicates match on both path and platform: a second YouTube upload of clip.mp4 is
            // dropped, but clip.mp4 to Facebook is still added.
            if (UploadingObjects.FirstOrDefault(
                m => m.MediaFileInfo.FullPath == notification.UploadingObject.MediaFileInfo.FullPath && m.Platform == notification.UploadingObject.Platform) != null)
            {
                return;
            }

            // The handler is attached before the upload starts, so a progress change to 100 is not
            // missed.
            notification.UploadingObject.PropertyChanged += UploadingObject_PropertyChanged;
            lock (this)
            {
                UploadingObjects.Add(notification.UploadingObject);
            }

            // uploadedCallback receives the share result and the file info when this upload ends.
            notification.UploadingObject.StartDownload(uploadedCallback);

            // The notification does not auto-close, cannot be closed by clicking and has no close
            // button, so it stays until RemoveObject finishes it.
            var appNotification = new AppNotification();
            appNotification.Title = LanguageService.GetText("Gamecaster", TextCases.Upper);
            appNotification.IsClickEnabled = true;
            appNotification.IsAutoClose = false;
            appNotification.IsCloseByClick = false;
            appNotification.IsShowCloseButton = false;

            if (notification.UploadingObject.Platform == ThirdpartPlatforms.YouTube)
            {
                // If a YouTube notification is already showing, the new upload, already added and
                // started above, shares it.
                if (_youtubeNotificationResult != null)
                {
                    return;
                }
                appNotification.Content = LanguageService.GetText("AppBar_UploadingToYouTube");
                _youtubeNotificationResult = AppNotificationService.Show(null, appNotification, ClickCallBack);
            }
            else if (notification.UploadingObject.Platform == ThirdpartPlatforms.Facebook)
            {
                if (_facebookNotificationResult != null)
                {
                    return;
                }
                appNotification.Content = LanguageService.GetText("AppBar_UploadingToFacebook");
                _facebookNotificationResult = AppNotificationService.Show(null, appNotification, ClickCallBack);
            }
            else if (notification.UploadingObject.Platform == ThirdpartPlatforms.Twitter)
            {
                if (_twitterNotificationResult != null)
                {
                    return;
                }
                appNotification.Content = LanguageService.GetText("AppBar_UploadingToTwitter");
                _twitterNotificationResult = AppNotificationService.Show(null, appNotification, ClickCallBack);
            }
        }

        /// <summary>
        /// Reopens UploadingView centered on its owner; because this view model is shared, the
        /// dialog shows the current UploadingObjects.
        /// </summary>
        private async void ClickCallBack(AppNotification obj)
        {
            var notification = new UploadingNotification();
            await DialogService.Show<UploadingNotification>(typeof(UploadingView), WindowStartupLocation.CenterOwner, notification);
        }

        private void uploadedCallback(ShareResult obj, MediaFileInfo info)
        {
            // On failure the message is the error followed by the file name, for example "<error>
            // clip.mp4"; on success it is just the name.
            var title = obj.IsSuccess ? LanguageService.GetText("Uploaded") : LanguageService.GetText("UploadFailed");
            var msg = obj.IsSuccess ? info.Name : string.Format("{0} {1}", obj.ErrorMessage, info.Name);

            // Posted to the application dispatcher, so the system notification is created on the
            // UI thread whichever thread calls back.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var systemNotification = new SystemNotification();
                systemNotification.Title = title;
                systemNotification.Content = msg;
                systemNotification.IsAutoClose = true;
                SystemNotificationService.Show(null, systemNotification, e => { });
            }));
        }

        private void UploadingObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a CurrentProgress of exactly 100 triggers removal; other property changes are
            // ignored.
            if (e.PropertyName == "CurrentProgress")
            {
                var model = sender as UploadingObject;
                if (model.CurrentProgress == 100)
                {
                    // Unsubscribing first stops any later progress change on this object from
                    // queuing a second removal.
                    model.PropertyChanged -= UploadingObject_PropertyChanged;

                    lock (this)
                    {
                        // Removal is posted to the dispatcher because UploadingObjects is an
                        // ObservableCollection exposed for binding.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            RemoveObject(model);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Called on the dispatcher after completion and directly by StopUploadCommand; removing an
        /// object not in the list just leaves it unchanged.
        /// </summary>
        private void RemoveObject(UploadingObject model)
        {
            UploadingObjects.Remove(model);

            // The dialog is finished as soon as the list empties, before the platform checks below
            // run.
            if (UploadingObjects.Count == 0)
            {
                FinishInteraction();
            }

            // For example, removing the last Facebook upload while a YouTube upload remains closes
            // only the Facebook notification.
            if (_facebookNotificationResult != null)
            {
                if (UploadingObjects.Count(m => m.Platform == ThirdpartPlatforms.Facebook) == 0)
                {
                    _facebookNotificationResult.FinishInteraction();
                    _facebookNotificationResult = null;
                }
            }

            if (_youtubeNotificationResult != null)
            {
                if (UploadingObjects.Count(m => m.Platform == ThirdpartPlatforms.YouTube) == 0)
                {
                    _youtubeNotificationResult.FinishInteraction();
                    _youtubeNotificationResult = null;
                }
            }

            if (_twitterNotificationResult != null)
            {
                if (UploadingObjects.Count(m => m.Platform == ThirdpartPlatforms.Twitter) == 0)
                {
                    _twitterNotificationResult.FinishInteraction();
                    _twitterNotificationResult = null;
                }
            }
        }

        #region HideCommand

        private DelegateCommand _HideCommand;

        public DelegateCommand HideCommand
        {
            get
            {
                return _HideCommand
                    ?? (_HideCommand = new DelegateCommand(ExecuteHideCommand));
            }
        }

        /// <summary>
        /// Only closes the dialog; uploads keep running and stay in UploadingObjects.
        /// </summary>
        private void ExecuteHideCommand()
        {
            FinishInteraction();
        }
        #endregion

        #region StopUploadCommand

        private DelegateCommand<UploadingObject> _StopUploadCommand;

        public DelegateCommand<UploadingObject> StopUploadCommand
        {
            get
            {
                return _StopUploadCommand
                    ?? (_StopUploadCommand = new DelegateCommand<UploadingObject>(ExecuteStopUploadCommand, CanExecuteStopUploadCommand));
            }
        }

        /// <summary>
        /// Stops the upload, then removes it at once without waiting for progress to reach 100.
        /// </summary>
        private void ExecuteStopUploadCommand(UploadingObject parameter)
        {
            parameter.StopDownload();
            RemoveObject(parameter);
        }

        /// <summary>
        /// Disables the command when no UploadingObject is passed as the parameter.
        /// </summary>
        private bool CanExecuteStopUploadCommand(UploadingObject parameter)
        {
            return parameter != null;
        }
        #endregion


    }
}
