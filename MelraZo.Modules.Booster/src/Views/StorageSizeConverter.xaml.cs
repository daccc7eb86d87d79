/*
 * A one-way converter that formats a byte count as GB, MB, KB or byte text with one decimal.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MelraZo.Modules.Booster.Views
{
    public class StorageSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null yields the integer 0, not a string; negative counts yield "--".
            if (value == null) return 0;
            var v = long.Parse(value.ToString());
            if(v <0) return "--";
            // The thresholds are 1000 times a power of 1024, but the divisors are full powers of
            // 1024. So 1,048,576,000 gives 0.977 GB, shown as "1.0 GB", and 1,000 gives "1.0 KB".
            if (v >= 1048576000) return string.Format("{0:N1} GB", v / (1024.0*1024*1024));
            if (v >= 1024000) return string.Format("{0:N1} MB", v / (1024.0*1024));
            if (v >= 1000) return string.Format("{0:N1} KB", v / (1024.0));
            // Below 1000, the raw count prints with one decimal, for example 999 gives "999.0
            // byte".
            return string.Format("{0:0.0} byte", v);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
