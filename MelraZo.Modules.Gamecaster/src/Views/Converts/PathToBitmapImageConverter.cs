/*
 * Turns a bound file path into a BitmapImage for display. Convert passes the value's text to
 * LoadImage, which reads the file and decodes it at a fixed height; any exception becomes an empty
 * image instead of propagating.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.IO;

namespace MelraZo.Modules.Gamecaster.Views.Converts
{
    public class PathToBitmapImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value throws on ToString here and ends in the catch below.
                return LoadImage(value.ToString());
            }
            catch(Exception )
            {
                return new BitmapImage();
            }
        }
        private BitmapImage LoadImage(String path)
        {
            BitmapImage image = null;
            // An empty path skips loading, so Convert returns null rather than an empty image.
            if (!string.IsNullOrEmpty(path))
            {
                image = new BitmapImage();

                using (System.IO.FileStream stream = System.IO.File.OpenRead(path))
                {
                    image.BeginInit();
                    // OnLoad decodes all data during EndInit, so the image stays usable after the
                    // using block closes the stream.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                     // Only the height is set, so WPF scales the width to keep the aspect ratio.
                     image.DecodePixelHeight = 490;
                    image.EndInit();
                }
            }
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
