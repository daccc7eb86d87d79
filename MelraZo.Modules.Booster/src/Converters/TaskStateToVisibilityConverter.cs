/*
 * Makes an element visible only while a boost task is in the state named by the converter
 * parameter, so several elements can bind to the same state with different parameters.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MelraZo.Modules.Booster.Converters
{
    /// <summary>
    /// Converter of Boost Task state to visibility
    /// </summary>
    public class TaskStateToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Convert value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Interfaces.Booster.Model.TaskStates)
            {
                var state = (Interfaces.Booster.Model.TaskStates)value;
                if (parameter != null)
                {
                    // The match is exact and case-sensitive: parameter "processing" with state
                    // Processing gives Visible, while "Processing" or any other state gives
                    // Collapsed.
                    var text = parameter.ToString();
                    if (text.Equals("ready") && state == Interfaces.Booster.Model.TaskStates.Ready)
                    {
                        return Visibility.Visible;
                    }
                    if (text.Equals("processing") && state == Interfaces.Booster.Model.TaskStates.Processing)
                    {
                        return Visibility.Visible;
                    }
                    if (text.Equals("completed") && state == Interfaces.Booster.Model.TaskStates.Completed)
                    {
                        return Visibility.Visible;
                    }
                    if (text.Equals("restoring") && state == Interfaces.Booster.Model.TaskStates.Restoring)
                    {
                        return Visibility.Visible;
                    }
                }
            }
            // Also returned for a null parameter or a value that is not a TaskStates; Collapsed
            // removes the element from layout rather than leaving an empty space.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Convert back
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way binding is supported; a two-way binding would throw here.
            throw new NotImplementedException();
        }
    }
}
