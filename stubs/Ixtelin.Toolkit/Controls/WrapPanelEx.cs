// Stand-in for WrapPanelEx of the maker's Ixtelin.Toolkit library: a wrap panel of equally sized
// items whose rendered size a subclass can choose.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Toolkit.Controls
{
    /// <summary>
    /// Lays its children out in rows, each in a cell of the largest child's size; by default the
    /// cells are widened so that the row fills the panel's width.
    /// </summary>
    public class WrapPanelEx : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            Size item = MeasureItems();
            Size render = GetRenderSize(item, availableSize);
            int columns = GetColumns(render.Width, availableSize.Width);
            int rows = columns == 0 ? 0 : (InternalChildren.Count + columns - 1) / columns;
            return new Size(
                double.IsInfinity(availableSize.Width) ? render.Width * columns : availableSize.Width,
                render.Height * rows);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size item = MeasureItems();
            Size render = GetRenderSize(item, finalSize);
            int columns = GetColumns(render.Width, finalSize.Width);
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                int row = i / columns;
                int column = i % columns;
                InternalChildren[i].Arrange(new Rect(column * render.Width, row * render.Height, render.Width, render.Height));
            }
            return finalSize;
        }

        /// <summary>
        /// The width each item is rendered at: the item width widened so that the items of a row
        /// fill the panel.
        /// </summary>
        protected virtual double CalculateItemRenderWidth(double itemWidth, double itemHeight, double availablePanelWidth, double availablePanelHeight, int itemsCount)
        {
            if (itemWidth <= 0 || double.IsInfinity(availablePanelWidth)) return itemWidth;

            int columns = Math.Max(1, (int)(availablePanelWidth / itemWidth));
            return availablePanelWidth / columns;
        }

        /// <summary>
        /// The height each item is rendered at: the item height.
        /// </summary>
        protected virtual double CalculateItemRenderHeight(double itemWidth, double itemHeight, double availablePanelWidth, double availablePanelHeight, int itemsCount)
        {
            return itemHeight;
        }

        private Size MeasureItems()
        {
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                width = Math.Max(width, child.DesiredSize.Width);
                height = Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(width, height);
        }

        private Size GetRenderSize(Size item, Size available)
        {
            int count = InternalChildren.Count;
            return new Size(
                CalculateItemRenderWidth(item.Width, item.Height, available.Width, available.Height, count),
                CalculateItemRenderHeight(item.Width, item.Height, available.Width, available.Height, count));
        }

        private int GetColumns(double renderWidth, double availableWidth)
        {
            int count = InternalChildren.Count;
            if (count == 0) return 1;
            if (renderWidth <= 0 || double.IsInfinity(availableWidth)) return count;
            return Math.Max(1, Math.Min(count, (int)(availableWidth / renderWidth)));
        }
    }
}
