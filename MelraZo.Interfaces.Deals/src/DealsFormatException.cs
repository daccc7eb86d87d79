/*
 * Puts the raw content in front of the inherited request summary, e.g. content "abc" gives "Format
 * error:abc URL:… HEADER:…".
 */
using System;
using System.Net.Http;

namespace MelraZo.Interfaces.Deals
{
    public class DealsFormatException : DealsNetException
    {
        private string _content;

        public DealsFormatException(Exception innerEx, string content, HttpRequestMessage request)
            : base(innerEx, request)
        {
            _content = content;
        }

        public override string Message
        {
            get
            {
                return string.Format("Format error:{0} {1}", _content, base.Message);
            }
        }
    }
}
