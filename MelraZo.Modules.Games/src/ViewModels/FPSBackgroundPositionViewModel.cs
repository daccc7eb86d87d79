/*
 * Shows a dialog that receives a bitmap through FpsBackgroundPositionNotification and passes it to
 * the view through the InitUI callback. Later, CloseDialog writes a result and a bitmap back onto
 * the notification before ending the interaction.
 */
namespace MelraZo.Modules.Games.ViewModels
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using MelraZo.Common.Logging;
    using MelraZo.Common.Navigation;
    using MelraZo.Modules.Games.Models;
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Microsoft.Win32;
    using Ixtelin.Toolkit.Language;
    using Ixtelin.Toolkit.Controls;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FPSBackgroundPositionViewModel : DialogBase
    {

        /// <summary>
        /// Set by the view. Initialize hands it the notification's bitmap, and a null callback is
        /// skipped.
        /// </summary>
        public Action<System.Windows.Media.Imaging.BitmapSource> InitUI;
        
        [ImportingConstructor]
        public FPSBackgroundPositionViewModel()
        {

        }

        #region override

        public override void Initialize()
        {
            base.Initialize();

            FpsBackgroundPositionNotification notification = this.Notification as FpsBackgroundPositionNotification;
            if(notification == null || notification.Source == null)
            {
                this.CloseDialog(false);
                return;
            }

            // The call is queued on the UI dispatcher, so InitUI is read when the action runs,
            // after Initialize has returned.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (InitUI != null)
                {
                    InitUI(notification.Source);
                }

            }));
        }

        #endregion
        

        /// <summary>
        /// Source defaults to null, so a call such as CloseDialog(false) also clears the bitmap on
        /// the notification.
        /// </summary>
        public void CloseDialog(bool result, BitmapSource source = null)
        {
            if (this.Notification != null && this.Notification as FpsBackgroundPositionNotification != null)
            {
                (this.Notification as FpsBackgroundPositionNotification).Result = result;
                (this.Notification as FpsBackgroundPositionNotification).Source = source;
                
            }

            if (this.FinishInteraction != null)
            {
                this.FinishInteraction();
            }
        }
    }
}
