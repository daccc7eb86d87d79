/*
 * Formats a byte count as a short size string in GB, MB, KB or bytes. The unit switches once the
 * value reaches 1000 of the smaller unit, while the division uses powers of 1024.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace MelraZo.Modules.Gamecaster.Views.Converts
{
    public class StorageSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null)
            {
                // Null yields the integer 0, not a string.
                return 0;
            }
            
            long size = long.Parse(value.ToString());
            if (size < 0)
            {
                return "--";
            }
            else if (size >= 1000 * 1024 * 1024)
            {
                // E.g. 1,500,000,000 bytes passes the 1,048,576,000 threshold and shows as 1.4 GB;
                // string.Format uses the current culture, not the culture argument.
                return string.Format("{0:N1} GB", size / (1024.0 * 1024 * 1024));
            }
            else if (size >= 1000 * 1024)
            {
                return string.Format("{0:N1} MB", size / (1024.0 * 1024));
            }
            else if (size >= 1000)
            {
                return string.Format("{0:N1} KB", size / 1024.0);
            }
            else
                return string.Format("{0:0.0} byte", size);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
