/*
 * Fills whatever space the layout system offers and uses the largest child size only along an
 * unbounded axis. Arrangement then gives every child that full size, shifted by its attached
 * canvas offsets.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelraZo.Toolkit.Controls
{
    /// <summary>
    /// Arranges every child at full panel size, offset by Canvas.Left and Canvas.Top, with unset
    /// (NaN) offsets counting as 0. FlipView positions its slots this way.
    /// </summary>
    public class FlipViewPanel: Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            var desired = new Size();
            foreach (UIElement child in InternalChildren)
            {
                if (child == null) continue;
                child.Measure(availableSize);
                // Width and height are tracked separately, so the result can combine dimensions
                // from different children.
                desired.Width = Math.Max(desired.Width, child.DesiredSize.Width);
                desired.Height = Math.Max(desired.Height, child.DesiredSize.Height);
            }
            // For example, if the panel is offered 800 by infinity and holds children of 300x200
            // and 500x100, it returns 800 by 200.
            return new Size(double.IsInfinity(availableSize.Width) ? desired.Width : availableSize.Width,
                            double.IsInfinity(availableSize.Height) ? desired.Height : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement item in InternalChildren)
            {
                var top = Canvas.GetTop(item);
                var left = Canvas.GetLeft(item);
                left = double.IsNaN(left) ? 0 : left;
                top = double.IsNaN(top) ? 0 : top;
                // The offset moves the rectangle without shrinking it, so a child with Left 800 in
                // an 800-wide panel lies entirely past the right edge.
                item.Arrange(new Rect(left, top, finalSize.Width, finalSize.Height));
            }
            return finalSize;
        }
    }
}
