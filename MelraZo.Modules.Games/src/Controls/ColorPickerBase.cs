/*
 * Holds a Color dependency property, black by default, and reports each change to it through the
 * ColorChanged event. The property's static change callback casts the sender back to the picker
 * and passes the old and new values to a virtual hook. The default hook raises the event.
 * Subclasses that override the hook must call the base to keep the event firing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelraZo.Modules.Games.Controls
{
    /// <summary>
    ///     Represents the base class for the ColorPicker control.
    /// </summary>
    public class ColorPickerBase : Control
    {
        #region Color DependencyProperty

        /// <summary>
        ///     Identifies the ColorPickerBase.Color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof (Color), typeof (ColorPickerBase),
                new FrameworkPropertyMetadata(Colors.Black, StaticColorChanged));

        /// <summary>
        ///     Gets or sets Color.
        /// </summary>
        public Color Color
        {
            get { return (Color) GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private static void StaticColorChanged(DependencyObject dObj,
            DependencyPropertyChangedEventArgs e)
        {
            // Property metadata needs a static callback, so it casts back to the instance; the
            // cast holds for this type and its subclasses.
            var cp = (ColorPickerBase) dObj;
            cp.OnColorChanged((Color) e.OldValue, (Color) e.NewValue);
        }

        /// <summary>
        /// WPF only runs the change callback when the stored value actually differs, so setting the
        /// same color raises nothing.
        /// </summary>
        protected virtual void OnColorChanged(Color oldValue, Color newValue)
        {
            RaiseColorChanged(oldValue, newValue);
        }

        #endregion

        #region ColorChanged Event

        /// <summary>
        ///     Occurs when the <see cref="ColorPickerBase.Color" /> property has changed.
        /// </summary>
        public event EventHandler<ColorPickerColorChangedEventArgs> ColorChanged;

        private void RaiseColorChanged(ColorPickerColorChangedEventArgs e)
        {
            EventHandler<ColorPickerColorChangedEventArgs> eh = ColorChanged;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        private void RaiseColorChanged(Color oldColor, Color newColor)
        {
            RaiseColorChanged(new ColorPickerColorChangedEventArgs
            {
                OldColor = oldColor,
                NewColor = newColor
            });
        }

        #endregion
    }

    public class ColorPickerColorChangedEventArgs : EventArgs
    {
        public Color NewColor { get; set; }

        public Color OldColor { get; set; }
    }
}
