/*
 * Exposes theme colours and brushes as static properties that look their key up in the current
 * application's resource dictionary on every get, so they reflect whichever dictionary is loaded
 * at that moment.
 */
using System.Windows.Media;

namespace Ixtelin.Theme.Common
{
    public static class ThemeResources
    {
        /// <summary>
        /// The unboxing cast throws if the key is missing or holds something other than a Color,
        /// unlike the brush getters.
        /// </summary>
        public static Color ColorAccent { get { return (Color)System.Windows.Application.Current.Resources["ColorAccent"]; } }
        /// <summary>
        /// The as-cast makes these brush getters return null instead of throwing when a key is
        /// absent or not a Brush.
        /// </summary>
        public static Brush BrushAccent { get { return System.Windows.Application.Current.Resources["BrushAccent"] as Brush; } }
        public static Brush BrushNotificationBackground { get { return System.Windows.Application.Current.Resources["BrushNotificationBackground"] as Brush; } }
        public static Brush BrushTextInverseForeground { get { return System.Windows.Application.Current.Resources["BrushTextInverseForeground"] as Brush; } }
        public static Brush BrushTextInverseBackground { get { return System.Windows.Application.Current.Resources["BrushTextInverseBackground"] as Brush; } }
        public static Brush BrushTextAccentForeground { get { return System.Windows.Application.Current.Resources["BrushTextAccentForeground"] as Brush; } }
        public static Brush BrushTextAccentBackground { get { return System.Windows.Application.Current.Resources["BrushTextAccentBackground"] as Brush; } }
    }
}
