/*
 * A one-way converter that maps a boolean to one of two localized labels from LanguageService: the
 * blacklist text for true and the non-blacklist text for false.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Ixtelin.Toolkit.Language;

namespace MelraZo.Modules.Booster.Views
{
    public class ProcessGroupNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // bool.Parse accepts "True" or "False" in any case; other text throws FormatException,
            // and null throws before parsing.
            if (bool.Parse(value.ToString()))
                return LanguageService.GetText("Booster_Boost_ProcessBlackListInfo");
            else
                return LanguageService.GetText("Booster_Boost_ProcessNonBlackListInfo");
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
