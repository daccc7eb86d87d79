using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// A notification popped up by AppNotificationService in the corner of the main window.
    /// </summary>
    public class AppNotification : Notification
    {
        /// <summary>A click on it runs the click callback.</summary>
        public bool IsClickEnabled { get; set; } = true;

        public bool IsShowCloseButton { get; set; } = true;

        /// <summary>It closes by itself after a few seconds.</summary>
        public bool IsAutoClose { get; set; } = true;

        /// <summary>It was closed by a click on it (set by the popup before it closes).</summary>
        public bool IsCloseByClick { get; set; }
    }
}
