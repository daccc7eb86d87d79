using System;
using System.Collections.Generic;

namespace Ixtelin.Language
{
    /// <summary>
    /// Language resource interface
    /// </summary>
    public interface ILanguageResource
    {
        /// <summary>
        /// Language changed event
        /// </summary>
        event EventHandler<LanguageChangedEventArgs> LanguageChanged;

        /// <summary>
        /// Check the resource supported the ietf language tag
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        /// <returns></returns>
        bool IsSupported(string ietfLanguageTag);

        /// <summary>
        /// Check the resource contains ietf language tag
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        /// <returns></returns>
        bool IsContains(string ietfLanguageTag);

        /// <summary>
        /// Get contains ietf language tag list
        /// </summary>
        /// <returns></returns>
        List<string> GetContainsLanguageTags();

        /// <summary>
        /// Get current language IETF tag
        /// </summary>
        string CurrentLanguageTag { get; }

        /// <summary>
        /// Get string by key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string this[string key] { get; }

        /// <summary>
        /// Set ietf language tag
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
        void SetLanguageTag(string ietfLanguageTag);
    }
}
