using System;

namespace MelraZo.Services.Account
{
    using System.Net;

    /// <summary>
    /// Http status exception class
    /// </summary>
    public class StatusException : Exception
    {
        /// <summary>
        /// Gets or sets http response status code.
        /// </summary>
        public HttpStatusCode StatusCode
        {
            get; set;
        }
        /// <summary>
        /// Gets or sets error description.
        /// </summary>
        public string Description
        {
            get; set;
        }

        /// <summary>
        /// Gets the message: HTTP status code and description.
        /// </summary>
        public override string Message
        {
            get
            {
                // The status is shown as its number, e.g. 404 gives "Http status code:404, "
                // followed by Description.
                return string.Format("Http status code:{0}, {1}", (int)StatusCode, Description);
            }
        }

        /// <summary>
        /// Returned a string contains the exception information.
        /// </summary>
        public override string ToString()
        {
            // base.ToString also reads the overridden Message, so the message appears twice in the
            // result.
            return string.Format("{0}, {1}", Message, base.ToString());
        }
    }
}
