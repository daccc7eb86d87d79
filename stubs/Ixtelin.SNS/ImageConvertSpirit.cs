// Stand-in for the maker's social upload library: image format helpers used before a picture
// post (format sniffing, BMP/JPEG to PNG re-encoding in memory).
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Ixtelin.SNS
{
    public static class ImageConvertSpirit
    {
        public static ImageFormat CheckFormatOfImage(string path)
        {
            var header = new byte[8];
            using (var stream = File.OpenRead(path))
            {
                stream.Read(header, 0, header.Length);
            }
            if (header[0] == 0x42 && header[1] == 0x4D) return ImageFormat.Bmp;
            if (header[0] == 0xFF && header[1] == 0xD8) return ImageFormat.Jpeg;
            if (header[0] == 0x89 && header[1] == 0x50 && header[2] == 0x4E && header[3] == 0x47) return ImageFormat.Png;
            if (header[0] == 0x47 && header[1] == 0x49 && header[2] == 0x46) return ImageFormat.Gif;
            return ImageFormat.MemoryBmp;
        }

        public static MemoryStream ConvertBmpToPngInMemory(string path, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
        {
            return ToPng(path, createOptions, cacheOption);
        }

        public static MemoryStream ConvertJpegToPngInMemory(string path, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
        {
            return ToPng(path, createOptions, cacheOption);
        }

        public static string GetExtension(string path)
        {
            return Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
        }

        private static MemoryStream ToPng(string path, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
        {
            using (var input = File.OpenRead(path))
            {
                var decoder = BitmapDecoder.Create(input, createOptions, cacheOption == BitmapCacheOption.Default ? BitmapCacheOption.OnLoad : cacheOption);
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(decoder.Frames[0]));
                var output = new MemoryStream();
                encoder.Save(output);
                output.Position = 0;
                return output;
            }
        }
    }
}
