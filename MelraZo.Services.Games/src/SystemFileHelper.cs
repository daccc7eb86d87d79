/*
 * Static helpers for image files and XML. They save a BitmapSource as a PNG, decode a downscaled
 * frozen thumbnail, and turn objects into XmlSerializer strings and back. The image helpers
 * swallow failures: saving does nothing and thumbnail creation returns null. The XML helpers
 * instead wrap any failure in a generic Exception that carries the original as its inner
 * exception.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using MelraZo.Common.Common;
using MelraZo.Interfaces.Gamecaster;
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;

namespace MelraZo.Services.Games
{
    public static class SystemFileHelper
    {
        public static void SavePngImage(string filePath, BitmapSource image)
        {
            // A null or empty path, or a null image, does nothing, and write or encode errors are
            // ignored too, so callers cannot tell whether a file was written.
            if (string.IsNullOrEmpty(filePath) || image == null)
                return;

            try
            {
                // FileMode.Create overwrites an existing file at the path.
                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder { Frames = { BitmapFrame.Create(image) } };

                    encoder.Save(stream);
                }
            }
            catch
            {
                /* ignored */
            }
        }

        /// <summary>
        /// With the defaults, only the decode width of 120 is set, so WPF scales the height to keep
        /// the aspect ratio. Passing null for both decodes at full size.
        /// </summary>
        public static BitmapSource CreateThumbnail(string filePath, int? width = 120, int? height = null, BitmapCacheOption cacheOption = BitmapCacheOption.OnLoad, BitmapCreateOptions createOptions = BitmapCreateOptions.DelayCreation)
        {
            try
            {
                var bitmapImage = new BitmapImage();

                bitmapImage.BeginInit();
                bitmapImage.UriSource = new Uri(filePath, UriKind.RelativeOrAbsolute);
                bitmapImage.CacheOption = cacheOption;
                bitmapImage.CreateOptions = createOptions;
                if (width != null)
                {
                    bitmapImage.DecodePixelWidth = width.Value;
                }
                if (height != null)
                {
                    bitmapImage.DecodePixelHeight = height.Value;
                }

                bitmapImage.EndInit();

                // Freezing, when allowed, lets the thumbnail be used from threads other than the
                // one that created it.
                if (bitmapImage.CanFreeze)
                {
                    bitmapImage.Freeze();
                }

                return bitmapImage;
            }
            catch
            {
                // Any failure, such as a bad path, returns null rather than throwing.
                return null;
            }
        }

        public static string Serialize<T>(T obj)
        {
            try
            {
                var ms = new MemoryStream();
                var xs = new XmlSerializer(typeof(T));
                try
                {
                    xs.Serialize(ms, obj);
                }
                catch (InvalidOperationException)
                {
                    // The rethrown exception is caught by the outer catch and wrapped like any
                    // other failure.
                    throw;
                }

                // The stream is rewound because Serialize leaves the position at the end of the
                // written XML.
                ms.Position = 0;
                var sr = new StreamReader(ms);
                string xml = sr.ReadToEnd();
                sr.Dispose();
                ms.Dispose();
                return xml;
            }
            catch (Exception e)
            {
                throw new Exception("Serialize failed :", e);
            }
        }

        public static T Deserialize<T>(string str)
        {
            // The default value is never returned on failure, because the catch always throws.
            T obj = default(T);
            try
            {
                using (StringReader file = new StringReader(str))
                {
                    XmlSerializer xs = new XmlSerializer(typeof(T));
                    obj = (T)xs.Deserialize(file);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Deserialize failed ", e);
            }
            return obj;
        }
    }
}
