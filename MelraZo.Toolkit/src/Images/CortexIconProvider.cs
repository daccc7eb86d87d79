/*
 * Maps icon ids to factory methods, so each GetIcon call for a known id builds a new frozen image.
 * The default avatar is drawn from vector shapes in a 64 by 64 square.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Ixtelin.Toolkit.Controls;

namespace MelraZo.Toolkit.Images
{
    /// <summary>
    /// The program's icons for Icon.GetIcon: 50010003 is the default avatar (a person's outline).
    /// Unknown ids give null.
    /// </summary>
    public class CortexIconProvider : IIconProvider
    {
        public const int DefaultAvatar = 50010003;

        private readonly Dictionary<int, Func<ImageSource>> _icons = new Dictionary<int, Func<ImageSource>>
        {
            { DefaultAvatar, CreateDefaultAvatar }
        };

        public ImageSource GetIcon(int id)
        {
            Func<ImageSource> create;
            return _icons.TryGetValue(id, out create) ? create() : null;
        }

        private static ImageSource CreateDefaultAvatar()
        {
            var background = new GeometryDrawing(Brushes.Gray, null, new RectangleGeometry(new Rect(0, 0, 64, 64)));
            // The body ellipse, centred at (32, 64) with a vertical radius of 22, spans y 42 to
            // 86. The group's clip cuts it to the band from 42 to 64, which gives a shoulder
            // shape.
            var person = new GeometryDrawing(Brushes.LightGray, null, new GeometryGroup
            {
                Children =
                {
                    new EllipseGeometry(new Point(32, 24), 12, 12),
                    new EllipseGeometry(new Point(32, 64), 24, 22)
                }
            });
            var drawing = new DrawingGroup { Children = { background, person }, ClipGeometry = new RectangleGeometry(new Rect(0, 0, 64, 64)) };
            var image = new DrawingImage(drawing);
            // Freezing makes the image shareable across threads and rendered without change
            // tracking.
            image.Freeze();
            return image;
        }
    }
}
