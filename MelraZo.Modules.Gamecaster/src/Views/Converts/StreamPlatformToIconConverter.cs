/*
 * Maps a StreamingPlatform value to whatever object is stored in the matching property, so one
 * converter can supply per-platform content such as an icon; any other value passes through
 * unchanged.
 */
using System;
using System.Windows.Data;
using Ixtelin.GameCaster.Common.Stream;
using Ixtelin.Toolkit.Language;
using System.Windows;

namespace MelraZo.Modules.Gamecaster.Views.Converts
{
    class StreamPlatformToIconConverter : IValueConverter
    {
        /// <summary>
        /// Each property is returned as-is for its platform, and an unset one yields null.
        /// </summary>
        public object Youtube { get; set; }
        public object Twitch { get; set; }
        public object Azubu { get; set; }
        public object Hitbox { get; set; }
        public object DouYu { get; set; }
        public object PandaTV { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values of other types, including null, are returned unchanged.
            if (!(value is StreamingPlatform))
            {
                return value;
            }
            switch ((StreamingPlatform)value)
            {
                case StreamingPlatform.Youtube:
                    return Youtube;
                case StreamingPlatform.Twitch:
                    return Twitch;
                case StreamingPlatform.Azubu:
                    return Azubu;
                case StreamingPlatform.Hitbox:
                    return Hitbox;
                case StreamingPlatform.Douyu:
                    return DouYu;
                case StreamingPlatform.PandaTV:
                    return PandaTV;
                default:
                    // An enum value with no matching case also returns the input value.
                    return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
