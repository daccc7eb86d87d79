using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Colors = System.Windows.Media.Colors;

namespace MelraZo.Modules.Games.Controls
{
    /// <summary>
    ///     A color picker with a drop down of predefined Colors.
    /// </summary>
    [TemplatePart(Name = ColorsHost_PARTName, Type = typeof (ClickingSelector))]
    [TemplatePart(Name = MoreButton_PARTName, Type = typeof (ButtonBase))]
    public class SimpleColorPicker : ColorPickerBase
    {
        /// <summary>
        /// Template part names. Either part may be missing, and the feature tied to it is then
        /// skipped.
        /// </summary>
        public const string ColorsHost_PARTName = "ColorsHost_PART";
        public const string MoreButton_PARTName = "MoreButton_PART";

        #region Component Part Related Fields

        private ClickingSelector _colorsHost;
        private ButtonBase _moreButton;

        #endregion

        #region PaletteColors DependencyProperty

        /// <summary>
        ///     Identifies the SimpleColorPicker.PaletteColors dependency property.
        /// </summary>
        public static readonly DependencyProperty PaletteColorsProperty = DependencyProperty.Register(
            "PaletteColors",
            typeof (IEnumerable<Color>),
            typeof (SimpleColorPicker),
            new FrameworkPropertyMetadata(null, PaletteColorsChanged));

        /// <summary>
        ///     Gets or sets the colors shown in the palette.
        /// </summary>
        public IEnumerable<Color> PaletteColors
        {
            get { return GetValue(PaletteColorsProperty) as IEnumerable<Color>; }
            set { SetValue(PaletteColorsProperty, value); }
        }

        private static void PaletteColorsChanged(DependencyObject dObj,
            DependencyPropertyChangedEventArgs e)
        {
            var cp = (SimpleColorPicker) dObj;
            cp.OnPaletteColorsChanged(e.OldValue as IEnumerable<Color>, e.NewValue as IEnumerable<Color>);
        }

        protected virtual void OnPaletteColorsChanged(IEnumerable<Color> oldValue,
            IEnumerable<Color> newValue)
        {
            // Before the template is applied there is no host yet; OnApplyTemplate copies the
            // palette over later.
            if (_colorsHost != null)
                _colorsHost.ItemsSource = newValue;
        }

        #endregion

        #region ColorClick Event

        /// <summary>
        ///     Occurs when a hosted color is clicked.
        /// </summary>
        public event EventHandler<SimpleColorPickerColorClickEventArgs> ColorClick;

        private void RaiseColorClick(Color color)
        {
            EventHandler<SimpleColorPickerColorClickEventArgs> eh = ColorClick;
            if (eh != null)
                eh(this, new SimpleColorPickerColorClickEventArgs {Color = color});
        }

        #endregion

        #region Methods

        #region Overriden

        /// <summary>
        ///     When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding
        ///     layout pass) call
        ///     <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />
        ///     . In simplest terms, this means the method is called just before a UI element displays in an
        ///     application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _colorsHost = GetTemplateChild(ColorsHost_PARTName) as ClickingSelector;
            if (_colorsHost != null)
            {
                // Only a non-null palette is pushed, so a host ItemsSource set in the template
                // stays while PaletteColors is unset.
                if (PaletteColors != null)
                    _colorsHost.ItemsSource = PaletteColors;
                _colorsHost.ItemClick += OnColorsHostItemClick;
            }


            _moreButton = GetTemplateChild(MoreButton_PARTName) as ButtonBase;
            if (_moreButton != null)
            {
                _moreButton.Click += OnMoreButtonClick;
            }
        }

        #endregion

        #endregion

        #region Event Handlers

        private void OnMoreButtonClick(object sender, RoutedEventArgs e)
        {
            //Get color using drawing dialog
            var colorDialog = new System.Windows.Forms.ColorDialog {AllowFullOpen = true, AnyColor = true, SolidColorOnly = false};
            // Only OK applies the color; cancelling leaves Color unchanged and raises no
            // ColorClick.
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                System.Drawing.Color c = colorDialog.Color;
                // Converts the Windows Forms color to a WPF color, copying alpha along with the
                // RGB channels.
                Color cx = Color.FromArgb(c.A, c.R, c.G, c.B);

                // Color is set before the event, so ColorChanged fires first; picking the current
                // color fires only ColorClick.
                Color = cx;
                RaiseColorClick(cx);
            }
        }

        private void OnColorsHostItemClick(object sender, ClickingSelectorItemClickEventArgs e)
        {
            // Palette entries arrive as data items, so the palette must hold Color values for this
            // cast.
            Color = (Color) e.ClickedItem;
            RaiseColorClick((Color) e.ClickedItem);
        }

        #endregion
    }

    /// <summary>
    /// Color that was clicked in the palette or chosen in the dialog.
    /// </summary>
    public class SimpleColorPickerColorClickEventArgs : EventArgs
    {
        public Color Color { get; set; }
    }
}
