/*
 * A dialog view model that shows the cover of a game item delivered in a PostGameNotification.
 * OnNotificationChanged takes the cover from the notification's GameItem. If the notification is
 * of another type, or reading the cover throws, the dialog closes at once. CloseDialog marks the
 * notification as closed by click, clears its GameItem on a false result, and then finishes the
 * interaction.
 */
using System;
using Microsoft.Practices.Prism.Interactivity;
using System.ComponentModel.Composition;
using MelraZo.Common.Navigation;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Modules.Games.Models;
using MelraZo.Interfaces.Games.Models;
using MelraZo.Common.Common;
using Microsoft.Practices.Prism.Commands;
using MelraZo.Common.Logging;

namespace MelraZo.Modules.Games.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZsilverGameStartInfoViewModel : DialogBase,ISystemNotification, IInteractionRequestAware, IRelease
    {
        public const string CoverPropertyName = "Cover";
        private GameCover _cover;

        [ImportingConstructor]
        public ZsilverGameStartInfoViewModel()
        {

        }

        public GameCover Cover
        {
            get { return _cover; }
            set
            {
                // Reference comparison; assigning the same instance raises no change.
                if(_cover==value)
                {
                    return;
                }
                _cover = value;
                OnPropertyChanged(CoverPropertyName);
            }
        }

        protected override void OnNotificationChanged(INotification oldValue, INotification newValue)
        {
            base.OnNotificationChanged(oldValue, newValue);

            PostGameNotification data=newValue as PostGameNotification;
            if(data!=null)
            {
                try
                {
                    // A null GameItem throws here; the exception is caught below and the dialog
                    // closes with false.
                    Cover = data.GameItem.Cover;
                }
                catch(Exception ex)
                {
                    LogService.Error("init ZsilverGameStartInfoViewModel failed:" + ex.Message + ex.StackTrace);
                    CloseDialog(false);
                }
            }
            else
            {
                CloseDialog(false);
            }
        }

        /// <summary>
        /// Invoke Finish,trigger the callback
        /// </summary>
        private void CloseDialog(bool result)
        {
            // IsCloseByClick is set on every close that goes through this method, including
            // failure paths.
            if (Notification != null && Notification is PostGameNotification)
            {
                (this.Notification as PostGameNotification).IsCloseByClick = true;

                // On a false result the requester gets back a notification with a null GameItem.
                if(!result)
                {
                    (this.Notification as PostGameNotification).GameItem = null;
                }
            }
            if (this.FinishInteraction != null)
            {
                this.FinishInteraction();
            }
        }
    }
}
