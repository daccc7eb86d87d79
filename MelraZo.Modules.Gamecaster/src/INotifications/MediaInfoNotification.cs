/*
 * Carries the data for a media-details dialog raised through a Prism interaction request: a title,
 * content and the chosen media file.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using MelraZo.Interfaces.Gamecaster.Modes;

namespace MelraZo.Modules.Gamecaster.INotifications
{
    public class MediaInfoNotification : INotification
    {
        public object Content { get; set; }

        public string Title { get; set; }
        public MediaFileInfo SelectedMediaFileInfo { get; set; }
    }
}
