using System.Windows.Media;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// A system notification with an image beside its text.
    /// </summary>
    public class ImageSystemNotification : SystemNotification
    {
        public ImageSource Image { get; set; }

        public Stretch ImageStretch { get; set; } = Stretch.Uniform;
    }
}
