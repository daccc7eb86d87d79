using System.Globalization;

namespace MelraZo.Common.Common
{
    /// <summary>
    /// Language tags of the program's languages.
    /// </summary>
    public static class LanguageTags
    {
        /// <summary>
        /// The tag of the system's UI language in the program's naming: "zh-cht" for traditional
        /// Chinese, "zh-cn" for other Chinese, else the two-letter language ("en", "de", ...).
        /// </summary>
        public static readonly string system = ToLanguageTag(CultureInfo.InstalledUICulture);

        private static string ToLanguageTag(CultureInfo culture)
        {
            if (culture.TwoLetterISOLanguageName != "zh")
            {
                return culture.TwoLetterISOLanguageName;
            }

            string name = culture.Name;
            if (name.StartsWith("zh-Hant") || name == "zh-TW" || name == "zh-HK" || name == "zh-MO" || name == "zh-CHT")
            {
                return "zh-cht";
            }
            return "zh-cn";
        }
    }
}
