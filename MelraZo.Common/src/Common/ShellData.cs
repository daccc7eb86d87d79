/*
 * Declares an attached WPF property, OpenTrigger, that any DependencyObject can carry as a
 * ShellOpenTriggers value, defaulting to External. It uses the standard Get/Set accessor pair, and
 * its change callback currently does nothing when the value changes.
 */
using System.Windows;

namespace MelraZo.Common.Common
{
    public static class ShellData
    {
        /// <summary>
        /// The owner type is ShellData, and the default External applies to any element that never
        /// sets the property.
        /// </summary>
        public static readonly DependencyProperty OpenTriggerProperty =
            DependencyProperty.RegisterAttached("OpenTrigger",
                typeof(ShellOpenTriggers),
                typeof(ShellData),
                new PropertyMetadata(ShellOpenTriggers.External, OpenTriggerChanged));

        public static ShellOpenTriggers GetOpenTrigger(DependencyObject obj)
        {
        return (ShellOpenTriggers)obj.GetValue(OpenTriggerProperty);
    }

        public static void SetOpenTrigger(DependencyObject obj, ShellOpenTriggers value)
        {
            obj.SetValue(OpenTriggerProperty, value);
        }

        private static void OpenTriggerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {       
        }
    }
}
