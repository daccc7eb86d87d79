/*
 * Request failure that may wrap an underlying exception; its Message is the inherited request
 * summary, unchanged.
 */
using System;
using System.Net.Http;

namespace MelraZo.Interfaces.Deals
{
    public class DealsRequestException : DealsNetException
    {
        public DealsRequestException(Exception innerEx, HttpRequestMessage request)
            : base(innerEx, request)
        {
        }

        public DealsRequestException(HttpRequestMessage request)
            : base(null, request)
        {
        }
    }
}
