/*
 * Carries an error code and description returned by the server alongside the request summary. It
 * never has an inner exception, because it chains through the request-only base constructor.
 */
using System.Net.Http;

namespace MelraZo.Interfaces.Deals
{
    public class DealsServerException : DealsNetException
    {
        private int _code;
        private string _description;

        public DealsServerException(int code, string description, HttpRequestMessage request)
            : base(request)
        {
            _code = code;
            _description = description;
        }

        public int Code
        {
            get
            {
                return _code;
            }
            set
            {
                _code = value;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Example: code 5 and description "bad" give "Server return error: Code=5,bad URL:…". Code
        /// and Description are settable, so the text reflects their values at the time Message is
        /// read.
        /// </summary>
        public override string Message
        {
            get
            {
                return string.Format("Server return error: Code={0},{1} {2}", _code, _description, base.Message);
            }
        }
    }
}
