/*
 * Bridges responses from the native services framework into a .NET event. OnServiceResponse packs
 * the HRESULT, service name, method name, response query and cookie into ServiceResponseArgs and
 * raises ServiceResponse.
 */
using System;
using XSplitServicesFrameworkLib;

namespace Ixtelin.GameCaster.Models.Native
{
    public class XSplitServiceCallbackObj : IXSplitServicesCallback
    {
        public void OnServiceResponse(int HResult, string serviceName, string methodName, XSplitServicesQuery response, string Cookie)
        {
            EventHandler<ServiceResponseArgs> serviceResponse = this.ServiceResponse;
            // A response that arrives while no handler is attached is dropped.
            if (serviceResponse == null)
                return;
            serviceResponse((object)this, new ServiceResponseArgs(HResult, serviceName, methodName, response, Cookie));
        }

        public event EventHandler<ServiceResponseArgs> ServiceResponse;
    }

    /// <summary>
    /// The HResult is kept raw. Under COM convention a negative value means failure, and checking
    /// it is left to the handlers.
    /// </summary>
    public class ServiceResponseArgs : EventArgs
    {
        public ServiceResponseArgs(int HResult, string serviceName, string methodName, XSplitServicesQuery response, string Cookie)
        {
            this.HResult = HResult;
            ServiceName = serviceName;
            MethodName  = methodName;
            Response = response;
            this.Cookie = Cookie;
        }

        public string ServiceName { get; set; }

        public string MethodName { get; set; }

        public XSplitServicesQuery Response { get; set; }

        public int HResult { get; set; }

        /// <summary>
        /// The cookie is passed through unchanged from the native callback.
        /// </summary>
        public string Cookie { get; set; } 
    }
}
