/*
 * Builds the Deals exception types from failure inputs: transport errors with their request,
 * server result codes with descriptions, HTTP status failures, and JSON format errors with the
 * offending content. Most methods only forward to constructors; the status builder also pulls a
 * message out of the response body.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MelraZo.Interfaces.Deals;
using System;
using System.Net;
using System.Net.Http;

namespace MelraZo.Services.Deals.Common
{
    static class ExceptionFactory
    {
        public static DealsRequestException CreateRequestError(Exception innerEx, HttpRequestMessage request)
        {
            return new DealsRequestException(innerEx, request);
        }

        public static DealsServerException CreateServerError(int code, string description, HttpRequestMessage request)
        {
            return new DealsServerException(code, description, request);
        }

        public static DealsStatusException CreateHttpStatusError(HttpStatusCode statusCode, string content, HttpRequestMessage request)
        {
            var ex = new DealsStatusException(request);
            ex.StatusCode = statusCode;
            try
            {
                // Reads the description field when the body is a JSON object; when parsing fails,
                // as for plain-text or array bodies, the raw content becomes the Description
                // instead.
                dynamic o = JObject.Parse(content);
                ex.Description = o.description;
            }
            catch
            {
                ex.Description = content;
            }
            return ex;
        }

        public static DealsFormatException CreateJsonFormatError(Exception innerEx, string content, HttpRequestMessage request)
        {
            return new DealsFormatException(innerEx, content, request);
        }
    }
}
