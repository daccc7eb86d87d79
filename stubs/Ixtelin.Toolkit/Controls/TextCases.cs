// Stand-in for Ixtelin.Toolkit.Controls.TextCases of the maker's Ixtelin.Toolkit library.
namespace Ixtelin.Toolkit.Controls
{
    /// <summary>
    /// How LanguageService.GetText changes the case of a text.
    /// </summary>
    public enum TextCases
    {
        /// <summary>The text as written.</summary>
        None,
        /// <summary>"ALL UPPER CASE"</summary>
        Upper,
        /// <summary>"First letter upper, the rest as written"</summary>
        FirstUpper,
        /// <summary>"First letter upper, the rest lower"</summary>
        Sentence,
        /// <summary>"Each Word Starts Upper"</summary>
        Title,
    }
}
