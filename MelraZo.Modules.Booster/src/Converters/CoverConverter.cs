/*
 * Turns a Cover into the image shown for a game. Convert tries the cover's image file, then its
 * executable's associated icon, then a ready-made source. It falls back to a default cover
 * whenever the chosen branch yields nothing. Both static helpers return null on failure so that
 * this fallback can apply.
 */
using MelraZo.Interfaces.Booster.Model;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace MelraZo.Modules.Booster.Converters
{
    /// <summary>
    /// Converter for displaying thumbnails from cover images
    /// </summary>
    public class CoverConverter : IValueConverter
    {
        /// <summary>
        /// Convert to generate thumbnail
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapSource bitmapSource = null;
            if (value is Cover)
            {
                var cover = value as Cover;
                // Order matters: a non-empty path wins even when exePath or source is also set,
                // and a path that fails to load gives null and leads to the default cover, not to
                // the icon.
                if (!string.IsNullOrEmpty(cover.path))
                {
                    bitmapSource = CreateThumbnail(cover.path, 120);
                }
                else if (!string.IsNullOrEmpty(cover.exePath))
                {
                    bitmapSource = GetFileIcon(cover.exePath);
                }
                else if (cover.source != null)
                {
                    bitmapSource = cover.source;
                }
            }
            if (bitmapSource == null)
            {
                // Also reached when value is not a Cover, including null.
                bitmapSource = CreateThumbnail("./Images/Games/DefaultGameCover.png", 240);
            }
            return bitmapSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        internal static BitmapSource CreateThumbnail(string filePath, int? width = 120, int? height = null,
            BitmapCacheOption cacheOption = BitmapCacheOption.OnLoad,
            BitmapCreateOptions createOptions = BitmapCreateOptions.DelayCreation | BitmapCreateOptions.IgnoreImageCache)
        {
            try
            {
                // OnLoad reads the whole image at EndInit so the file is not held open, and
                // IgnoreImageCache stops a changed file at the same URI from being served from the
                // cache.
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(filePath, UriKind.RelativeOrAbsolute);
                image.CacheOption = cacheOption;
                image.CreateOptions = createOptions;
                // Setting only the width makes WPF decode at that width and scale the height to
                // keep the aspect ratio, so a 600x300 file decodes to 120x60.
                if (width != null)
                {
                    image.DecodePixelWidth = width.Value;
                }
                if (height != null)
                {
                    image.DecodePixelHeight = height.Value;
                }
                image.EndInit();
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                if (image.CanFreeze)
                {
                    image.Freeze();
                }
                return image;
            }
            catch
            {
                return null;
            }
        }

        internal static BitmapSource GetFileIcon(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                try
                {
                    Icon icon = Icon.ExtractAssociatedIcon(path);
                    // Copies the icon's pixels at their natural size: an empty rect takes the
                    // whole icon and empty size options apply no scaling.
                    var bitmapSource = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    bitmapSource.Freeze();
                    return bitmapSource;
                }
                catch
                {
                }
            }
            // Reached for a missing file or any extraction failure.
            return null;
        }
    }
}
