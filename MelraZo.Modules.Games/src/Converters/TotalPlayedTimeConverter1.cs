/*
 * Builds a duration label from a TimeSpan by appending hours, then minutes, then seconds. Each
 * part is its count followed by a localized singular or plural unit word, and any count below one
 * is skipped. A non-TimeSpan value, or one that yields no text, shows "-".
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using Ixtelin.Toolkit.Language;

namespace MelraZo.Modules.Games.Converters
{
    public class TotalPlayedTimeConverter1 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                var timeSpan = (TimeSpan)value;
                // Hours are TotalHours truncated to a whole number, so days fold into hours: 1 day
                // 2 h 1 min 30 s gives hour 26, min 1 and sec 30.
                var hour = (int)timeSpan.TotalHours;
                var min = timeSpan.Minutes;
                // Milliseconds are ignored, so a span under one second builds nothing.
                var sec = timeSpan.Seconds;

                // Every part ends with a space, so a non-empty result keeps a trailing space. For
                // example, 26 h 1 min 30 s becomes 26, the Hours text, 1, the Min text, 30 and the
                // Secs text, each followed by a space.
                var sBuilder = new StringBuilder();
                if (hour >= 1)
                {
                    sBuilder.Append(hour);
                    sBuilder.Append(" ");
                    if (hour == 1)
                    {
                        sBuilder.Append(LanguageService.GetText("Hour"));
                        sBuilder.Append(" ");
                    }
                    else
                    {
                        sBuilder.Append(LanguageService.GetText("Hours"));
                        sBuilder.Append(" ");
                    }
                }
                if (min >= 1)
                {
                    sBuilder.Append(min);
                    sBuilder.Append(" ");
                    if (min == 1)
                    {
                        sBuilder.Append(LanguageService.GetText("Min"));
                        sBuilder.Append(" ");
                    }
                    else
                    {
                        sBuilder.Append(LanguageService.GetText("Mins"));
                        sBuilder.Append(" ");
                    }
                }
                if (sec >= 1)
                {
                    sBuilder.Append(sec);
                    sBuilder.Append(" ");
                    if (sec == 1)
                    {
                        sBuilder.Append(LanguageService.GetText("Sec"));
                        sBuilder.Append(" ");
                    }
                    else
                    {
                        sBuilder.Append(LanguageService.GetText("Secs"));
                        sBuilder.Append(" ");
                    }
                }

                var totalTime = sBuilder.ToString();
                // Zero, sub-second and negative spans leave the builder empty, because negative
                // counts fail every >= 1 test, and so they fall through to "-".
                if (!string.IsNullOrEmpty(totalTime))
                {
                    return totalTime;
                }
            }

            return "-";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
