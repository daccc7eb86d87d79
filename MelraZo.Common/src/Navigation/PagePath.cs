/*
 * Represents a page address made of exactly three path segments and converts between it and a Uri
 * of the form /first/second/page.
 */
using System;
using Microsoft.Practices.Prism;

namespace MelraZo.Common.Navigation
{
    public class PagePath
    {
        public PagePath()
        {
        }

        public PagePath(
            string firstName, string secondName, string pageName)
        {
            _firstName = firstName;
            _secondName = secondName;
            _pageName = pageName;
        }

        #region FirstName 属性

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }

        #endregion

        #region SecondName 属性

        private string _secondName;
        public string SecondName
        {
            get { return _secondName; }
            set { _secondName = value; }
        }

        #endregion

        #region PageName 属性

        private string _pageName;
        public string PageName
        {
            get { return _pageName; }
            set { _pageName = value; }
        }

        #endregion

        public static PagePath FromUri(Uri uri)
        {
            // Leading slashes are trimmed before splitting, so /Store/Games/Detail yields Store,
            // Games and Detail; a trailing slash adds an empty fourth part and fails the check.
            var splits = UriParsingHelper.GetAbsolutePath(uri).TrimStart('/').Split('/');
            // Any count other than three throws; for example, /Store/Detail gives two parts.
            if (splits.Length != 3)
            {
                throw new Exception(string.Format("Parts count is not 3, uri:{0}", uri));
            }

            // Empty segments, as in /a//c, pass this check, but ToUri would then throw for the
            // empty name.
            var pagePath = new PagePath() { FirstName = splits[0], SecondName = splits[1], PageName = splits[2] };
            return pagePath;
        }

        public Uri ToUri()
        {
            if (string.IsNullOrEmpty(FirstName))
            {
                throw new Exception("FirstName is null or empty");
            }

            if (string.IsNullOrEmpty(SecondName))
            {
                throw new Exception("SecondName is null or empty");
            }

            if (string.IsNullOrEmpty(PageName))
            {
                throw new Exception("PageName is null or empty");
            }

            // Names are inserted as they are, so a name containing a slash produces more than
            // three segments and FromUri would reject the result.
            return new Uri(string.Format("/{0}/{1}/{2}", FirstName, SecondName, PageName), UriKind.RelativeOrAbsolute);
        }
    }
}
