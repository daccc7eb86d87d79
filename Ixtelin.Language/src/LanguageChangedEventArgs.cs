using System;

namespace Ixtelin.Language
{
    /// <summary>
    /// Language changed event args
    /// </summary>
	public class LanguageChangedEventArgs : EventArgs
	{
		private string _languageTag;

        /// <summary>
        /// Create a instance
        /// </summary>
		public LanguageChangedEventArgs()
		{
		}
		
        /// <summary>
        /// Create a instance with language culture name
        /// </summary>
        /// <param name="ietfLanguageTag"></param>
		public LanguageChangedEventArgs(string ietfLanguageTag)
		{
			// Null is accepted and stored as is, so LanguageTag is null when this constructor gets
			// null or the parameterless constructor is used.
			_languageTag = ietfLanguageTag;
		}

        /// <summary>
        /// Get or set ietf language tag
        /// </summary>
		public string LanguageTag
		{
			get{ return _languageTag; }
			set{ _languageTag = value; }
		}
	}
}
