/*
 * Pairs a string value with display text for a theme choice, passing both to SelectionItem<string>
 * and adding no members.
 */
using System;
using MelraZo.Common.Common;

namespace MelraZo.ViewModels
{
    public class SettingGeneralThemeItem : SelectionItem<string>
    {
        public SettingGeneralThemeItem(String value, String text)
            : base(value, text)
        {
        }
    }
}
