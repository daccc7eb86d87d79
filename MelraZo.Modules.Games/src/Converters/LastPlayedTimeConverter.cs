/*
 * Turns a DateTime into a short "time ago" label, or into a plain date once the gap reaches a day.
 * Each relative label is a localized text used as a format string, and its {0} receives the
 * number.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ixtelin.Toolkit.Controls;
using Ixtelin.Toolkit.Language;

namespace MelraZo.Modules.Games.Converters
{
    public class LastPlayedTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-DateTime value shows "-".
            if (!(value is DateTime)) 
                return "-";

            var date = ((DateTime)value);

            var now = DateTime.Now;

            // The span is measured against local now. A date in the future gives a negative span,
            // which fails every test below and ends in the one-second text.
            var span = now - date;

            if (span.TotalHours >= 24)
            {
                // Dates older than a day but before 2000 show "-" instead of a date.
                if (date.Year < 2000)
                {
                    return "-";
                }
                else
                {
                    return date.ToShortDateString();
                }
            }
            else if (span.TotalMinutes >= 60)
            {
                // The hours are formatted to one decimal place. For example, 90 minutes gives
                // TotalHours 1.5, which shows as "1.5" with the singular key because it is under
                // 2.
                var text = span.TotalHours.ToString("0.0");
                var agoText = string.Empty;
                if (span.TotalHours < 2)
                {
                    agoText = LanguageService.GetText("Games_HourAgo", TextCases.FirstUpper);
                }
                else
                {
                    agoText = LanguageService.GetText("Games_HoursAgo", TextCases.FirstUpper);
                }

                return string.Format(agoText, text);
            }
            else if (span.TotalSeconds >= 60)
            {
                // The minutes are rounded to whole numbers. For example, 200 seconds gives 3.33
                // minutes, which shows as "3" with the plural key.
                var text = span.TotalMinutes.ToString("0");
                var agoText = string.Empty;
                if (span.TotalMinutes < 2)
                {
                    agoText = LanguageService.GetText("Games_MinAgo", TextCases.FirstUpper);
                }
                else
                {
                    agoText = LanguageService.GetText("Games_MinsAgo", TextCases.FirstUpper);
                }

                return string.Format(agoText, text);
            }
            else if (span.TotalSeconds > 1)
            {
                var text = span.TotalSeconds.ToString("0");
                var agoText = string.Empty;
                if (span.TotalSeconds < 2)
                {
                    agoText = LanguageService.GetText("Games_SecondAgo", TextCases.FirstUpper);
                }
                else
                {
                    agoText = LanguageService.GetText("Games_SecondsAgo", TextCases.FirstUpper);
                }

                return string.Format(agoText, text);
            }
            else
            {
                // Spans of one second or less, including negative ones, are shown as one second.
                return string.Format(LanguageService.GetText("Games_SecondAgo",TextCases.FirstUpper),"1");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
