/*
 * A one-way WPF converter that turns a number into percentage text with one decimal; ConvertBack
 * throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MelraZo.Modules.Booster.Views
{
    public class PercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parses the value's text with the current culture rather than the culture argument;
            // null or non-numeric input throws.
            var v = double.Parse(value.ToString());
            
            // Anything below 0.05, negatives included, shows as "0%". For example, 0.04 gives "0%"
            // and 12.345 gives "12.3%".
            if (v < 0.05) return "0%";
            return string.Format("{0:N1}%", v);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
