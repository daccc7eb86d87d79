/*
 * Overrides the base panel's per-item size calculation so each item renders at its own width and
 * height.
 */
using Ixtelin.Toolkit.Controls;

namespace MelraZo.Modules.Deals.Controls
{
    public class WidgetWrapPanel : WrapPanelEx
    {
        /// <summary>
        /// Ignores the available panel width, panel height and item count; an item 200 wide stays
        /// 200 wide.
        /// </summary>
        protected override double CalculateItemRenderWidth(double itemWidth, double itemHeight, double availablePanelWidth, double availablePanelHeight, int itemsCount)
        {
            return itemWidth;
        }

        protected override double CalculateItemRenderHeight(double itemWidth, double itemHeight, double availablePanelWidth, double availablePanelHeight, int itemsCount)
        {
            return itemHeight;
        }
    }
}
