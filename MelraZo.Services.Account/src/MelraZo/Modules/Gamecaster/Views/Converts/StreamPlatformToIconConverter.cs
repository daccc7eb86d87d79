/*
 * Turns a platform enum value into a relative icon image path for a WPF binding. Any other input,
 * and enum values without a case, are returned unchanged. Conversion runs one way only.
 */
using MelraZo.Interfaces.Account.Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace MelraZo.Modules.Gamecaster.Views.Converts
{
    class StreamPlatformToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed ThirdpartPlatforms value enters the switch. Null or any other type
            // falls through and is returned as given.
            if (value is ThirdpartPlatforms)
            {
                switch ((ThirdpartPlatforms)value)
                {
                    case ThirdpartPlatforms.YouTube:
                        return @"../Images/AccountService/icon_youtube.png";
                    case ThirdpartPlatforms.Twitch:
                        return @"../Images/AccountService/icon_twitch.png";
                    case ThirdpartPlatforms.Azubu:
                        return @"../Images/AccountService/icon_azubu.png";
                    case ThirdpartPlatforms.Hitbox:
                        return @"../Images/AccountService/icon_hitbox.png";
                    case ThirdpartPlatforms.Douyu:
                        return @"../Images/AccountService/icon_douyu.png";
                    case ThirdpartPlatforms.Panda:
                        return @"../Images/AccountService/icon_panda.png";
                    default:
                        // An enum value with no case here returns the enum itself, not a path.
                        return value;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any binding that writes from the target back to the source reaches this exception.
            throw new NotSupportedException();
        }
    }
}
