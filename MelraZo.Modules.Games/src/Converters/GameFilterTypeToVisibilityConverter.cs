/*
 * Maps a GameFilters value to a Visibility for one-way binding. The converter parameter can hide
 * the InstalledGames and PlayedThisWeek cases when it reads "deals".
 */
using System;
using System.Windows;
using System.Windows.Data;
using MelraZo.Modules.Games.Models;

namespace MelraZo.Modules.Games.Converters
{
    public class GameFilterTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a GameFilters, or a null parameter, throws inside this block and
            // ends up as Collapsed.
            try
            {
                var filterValue = (GameFilters)value;
                var parameterStr = parameter.ToString();
                switch (filterValue)
                {
                    case GameFilters.AllGames:
                        return Visibility.Visible;
                    case GameFilters.InstalledGames:
                    case GameFilters.PlayedThisWeek:
                        // The match is ordinal and case-sensitive, so "Deals" still gives Visible.
                        if (parameterStr.Equals("deals"))
                        {
                            return Visibility.Collapsed;
                        }
                        return Visibility.Visible;
                    case GameFilters.PtPGames:
                    default:
                        return Visibility.Collapsed;
                }
            }
            catch
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This throws on any call, so bindings using this converter can only flow from source
            // to target.
            throw new NotImplementedException();
        }
    }
}
