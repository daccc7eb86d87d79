/*
 * Three one-way WPF binding converters each read a GameCover and pick one of its images by
 * CoverType. GameCoverConverter resolves the chosen file path and loads the file through
 * FileIconHelper. GameCoverPathConverter returns that same path as a string when the file exists.
 * GameCoverSourceConverter returns the matching pre-built source property without touching the
 * disk. All three throw on ConvertBack, so they only suit bindings that never write back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using MelraZo.Interfaces.Games.Models;

namespace MelraZo.Modules.Games.Converters
{
    /// <summary>
    /// Returns null rather than throwing whenever there is no usable file, so a bound image shows
    /// empty instead of the binding failing.
    /// </summary>
    public class GameCoverConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Starts empty, so a null value, a value that is not a GameCover, or an unlisted
            // CoverType leaves nothing to load and falls through to the null return.
            var imgPath = string.Empty;
            var gameCoverImage = value as GameCover;
            if (gameCoverImage != null)
            {
                switch (gameCoverImage.CoverType)
                {
                    case GameCoverTypes.CustomCover:
                        imgPath = gameCoverImage.CustomCover;
                        break;
                    case GameCoverTypes.DefaultCover:
                        imgPath = gameCoverImage.DefaultCover;
                        break;
                    case GameCoverTypes.Icon:
                        imgPath = gameCoverImage.Icon;
                        break;
                    default:
                        break;
                }
            }

            // A non-empty path can only come from the switch above, so gameCoverImage is never
            // null inside this block when its CoverType is read again below.
            if (!string.IsNullOrEmpty(imgPath) && File.Exists(imgPath))
            {
                try
                {
                    if (gameCoverImage.CoverType == GameCoverTypes.Icon)
                    {
                        // An Icon-type cover whose path contains DefaultGameCover.png yields no
                        // image at all, rather than an icon taken from that file.
                        if (imgPath.Contains("DefaultGameCover.png"))
                        {
                            return null;
                        }

                        return FileIconHelper.GetGameIcon(imgPath);
                    }

                    // Only CustomCover and DefaultCover reach this call. The size and the WPF
                    // bitmap cache and create options are handed to the helper unchanged.
                    return FileIconHelper.CreateThumbnail(
                        imgPath,
                        300,
                        null,
                        BitmapCacheOption.OnLoad,
                        BitmapCreateOptions.DelayCreation | BitmapCreateOptions.IgnoreImageCache
                        );
                }
                catch
                {
                }
            }

            // Reached on an empty path, a missing file, or any exception from the helpers, which
            // the empty catch turns into a null result.
            return null;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Turning an image back into a GameCover has no meaning, so a TwoWay binding fails
            // here.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Uses the same cover-type selection as GameCoverConverter but yields the path itself. The
    /// result is an empty string, never null, when the file is absent.
    /// </summary>
    public class GameCoverPathConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            var imgPath = string.Empty;
            var gameCoverImage = value as GameCover;
            if (gameCoverImage != null)
            {
                switch (gameCoverImage.CoverType)
                {
                    case GameCoverTypes.CustomCover:
                        imgPath = gameCoverImage.CustomCover;
                        break;
                    case GameCoverTypes.DefaultCover:
                        imgPath = gameCoverImage.DefaultCover;
                        break;
                    case GameCoverTypes.Icon:
                        imgPath = gameCoverImage.Icon;
                        break;
                    default:
                        break;
                }
            }

            if (!string.IsNullOrEmpty(imgPath) && File.Exists(imgPath))
            {
                return imgPath;
            }
            return string.Empty;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    
    /// <summary>
    /// Unlike the other two converters, this one checks no file and catches nothing. Any CoverType
    /// other than CustomCover and DefaultCover, Icon included, returns IconSource, and only a value
    /// that is not a GameCover gives null.
    /// </summary>
    public class GameCoverSourceConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            var gameCoverImage = value as GameCover;
            if (gameCoverImage != null)
            {
                switch (gameCoverImage.CoverType)
                {
                    case GameCoverTypes.CustomCover:
                        return gameCoverImage.CustomCoverSource;
                    case GameCoverTypes.DefaultCover:
                        return gameCoverImage.DefaultCoverSource;
                    default:
                        return gameCoverImage.IconSource;
                }
            }

            return null;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
