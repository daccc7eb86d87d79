using System.Windows;

namespace MelraZo.Toolkit.Interactivity
{
    /// <summary>
    /// The window DialogService shows a content view in.
    /// </summary>
    public class CustomDialog : Window
    {
        public CustomDialog()
        {
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.SingleBorderWindow;
        }
    }
}
