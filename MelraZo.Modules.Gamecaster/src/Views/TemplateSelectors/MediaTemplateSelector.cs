/*
 * Chooses the template for a media list entry by the runtime type of the item.
 */
using System.Windows;
using System.Windows.Controls;
using MelraZo.Interfaces.Gamecaster.Modes;

namespace MelraZo.Modules.Gamecaster.Views.TemplateSelectors
{
    class MediaTemplateSelector : DataTemplateSelector
    {
        public DataTemplate VideoTemplate { get; set; }
        public DataTemplate ImageTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // VideoFileInfo is tested before MediaFileInfo, so an item matching both gets the
            // video template.
            if (item is VideoFileInfo)
                return VideoTemplate;
            if (item is MediaFileInfo)
                return ImageTemplate;

            // Any other item falls back to the base selector, which returns null.
            return base.SelectTemplate(item, container);
        }
    }
}
