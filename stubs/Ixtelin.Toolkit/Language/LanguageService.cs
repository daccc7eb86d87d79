// Stand-in for Ixtelin.Toolkit.Language.LanguageService of the maker's Ixtelin.Toolkit library:
// the static facade over Ixtelin.Language's DefaultLanguageResource.
using System;
using System.Globalization;
using Ixtelin.Language;
using Ixtelin.Toolkit.Controls;

namespace Ixtelin.Toolkit.Language
{
    public static class LanguageService
    {
        private static ILanguageResource _resource;

        /// <summary>
        /// The resource made by the last Initialize; null before.
        /// </summary>
        public static ILanguageResource Resource
        {
            get { return _resource; }
        }

        public static bool IsInitialized
        {
            get { return _resource != null; }
        }

        /// <summary>
        /// Makes the resource over the language files in dir; a later call replaces it.
        /// </summary>
        public static void Initialize(string dir, LanguageLocateModes locateMode)
        {
            var resource = new DefaultLanguageResource(dir, locateMode);
            resource.LanguageChanged += (s, e) => Text.OnLanguageChanged();
            _resource = resource;
        }

        public static bool IsSupported(string ietfLanguageTag)
        {
            return GetResource().IsSupported(ietfLanguageTag);
        }

        public static void SetLanguageTag(string ietfLanguageTag)
        {
            GetResource().SetLanguageTag(ietfLanguageTag);
        }

        /// <summary>
        /// The text of the key in the current language; the key itself when the language has no
        /// such text.
        /// </summary>
        public static string GetText(string key)
        {
            string text = GetResource()[key];
            return text ?? key;
        }

        public static string GetText(string key, TextCases textCase)
        {
            return ChangeCase(GetText(key), textCase);
        }

        /// <summary>
        /// The text of the key used as a format, with args filled in.
        /// </summary>
        public static string GetText(string key, params object[] args)
        {
            return string.Format(GetText(key), args);
        }

        private static ILanguageResource GetResource()
        {
            if (_resource == null)
            {
                throw new InvalidOperationException("LanguageService is not initialized.");
            }
            return _resource;
        }

        private static string ChangeCase(string text, TextCases textCase)
        {
            if (string.IsNullOrEmpty(text)) return text;

            TextInfo textInfo = GetCulture().TextInfo;
            switch (textCase)
            {
                case TextCases.Upper:
                    return textInfo.ToUpper(text);
                case TextCases.FirstUpper:
                    return textInfo.ToUpper(text[0]) + text.Substring(1);
                case TextCases.Sentence:
                    return textInfo.ToUpper(text[0]) + textInfo.ToLower(text.Substring(1));
                case TextCases.Title:
                    char[] chars = text.ToCharArray();
                    for (int i = 0; i < chars.Length; i++)
                    {
                        if (i == 0 || char.IsWhiteSpace(chars[i - 1]))
                        {
                            chars[i] = textInfo.ToUpper(chars[i]);
                        }
                    }
                    return new string(chars);
                default:
                    return text;
            }
        }

        private static CultureInfo GetCulture()
        {
            try
            {
                string tag = _resource.CurrentLanguageTag;
                return string.IsNullOrEmpty(tag) ? CultureInfo.InvariantCulture : new CultureInfo(tag);
            }
            catch (CultureNotFoundException)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
