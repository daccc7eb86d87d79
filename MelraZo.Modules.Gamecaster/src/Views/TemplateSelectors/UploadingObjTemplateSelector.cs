/*
 * Picks a data template for each upload item from the two templates set in XAML, choosing by the
 * item's share platform.
 */
using System.Windows;
using System.Windows.Controls;
using MelraZo.Interfaces.Gamecaster.Modes;
using MelraZo.Modules.Gamecaster.ViewModels;

namespace MelraZo.Modules.Gamecaster.Views.TemplateSelectors
{
    class UploadingObjTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates are plain properties set in XAML; if one is left unset, its items get a
        /// null template.
        /// </summary>
        public DataTemplate YoutubeTemplate { get; set; }
        public DataTemplate FacebookTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only Facebook gets its own template; any other platform uses the YouTube template.
            if (item is UploadingObject)
            {
                if ((item as UploadingObject).Platform == Ixtelin.GameCaster.Common.Models.SharePlatform.Facebook)
                {
                    return FacebookTemplate;
                }
                else
                {
                    return YoutubeTemplate;
                }
            }
            // Other items go to the base selector, which returns null.
            return base.SelectTemplate(item, container);
        }
    }
}
