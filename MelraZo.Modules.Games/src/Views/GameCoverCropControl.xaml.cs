using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace MelraZo.Modules.Games.Views
{
    /// <summary>
    /// Result of the cover crop: whether an image was chosen, and that image.
    /// </summary>
    public class CropCoverArtCloseEventArgs : EventArgs
    {
        public bool IsCroped { get; set; }

        public BitmapSource CropedImage { get; set; }
    }

    /// <summary>
    /// Shows the picked image as the new cover and closes with it (OK) or without it (Cancel).
    /// </summary>
    public partial class GameCoverCropControl : UserControl
    {
        public GameCoverCropControl()
        {
            InitializeComponent();
        }

        public event EventHandler<CropCoverArtCloseEventArgs> Closed;

        public BitmapSource CoverSource
        {
            get { return imgCover.Source as BitmapSource; }
            set { imgCover.Source = value; }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Closed?.Invoke(this, new CropCoverArtCloseEventArgs() { IsCroped = CoverSource != null, CropedImage = CoverSource });
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Closed?.Invoke(this, new CropCoverArtCloseEventArgs() { IsCroped = false });
        }
    }
}
