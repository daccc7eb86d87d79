/*
 * StatusCode and Description are set after construction. Message prints the status as its number,
 * e.g. 404 rather than NotFound, followed by the request summary.
 */
using System.Net;
using System.Net.Http;

namespace MelraZo.Interfaces.Deals
{
    public class DealsStatusException : DealsNetException
    {
        public DealsStatusException(HttpRequestMessage request)
            : base(request)
        {
        }

        public HttpStatusCode StatusCode { get; set; }
        public string Description { get; set; }

        public override string Message
        {
            get
            {
                return string.Format("Http status code:{0},{1} {2}", (int)StatusCode, Description, base.Message);
            }
        }
    }
}
