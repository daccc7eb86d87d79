// Stand-in for Ixtelin.Common.Extensions (string helpers) of the maker's Ixtelin.Common library.
namespace Ixtelin.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// string.Format with the string as the format.
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
