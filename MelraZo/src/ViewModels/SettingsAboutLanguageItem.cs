/*
 * Language choice for the About page, pairing a language tag value with its display text.
 */
using MelraZo.Common.Common;

namespace MelraZo.ViewModels
{
    public class SettingsAboutLanguageItem : SelectionItem<string>
    {
        //------------------------------------------------------------------------------
        public SettingsAboutLanguageItem(string value, string text)
            : base(value, text)
        {
        }
    }
}
