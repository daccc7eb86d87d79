using System;
using System.Runtime.InteropServices;
using XSplitServicesFrameworkLib;

namespace Twitch
{
    [Guid("6EE7F001-C7D7-4FA3-B721-C6F696AA0621")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class XSplitService : IXSplitServicesPrivateInstance
    {
        #region IXSplitServicesPrivateInstance

        /// <summary>
        /// Only the service name "Twitch" is handled, matched ignoring case; other names are
        /// ignored.
        /// </summary>
        public void CallServiceMethod(string serviceName, string methodName, IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults, long hEvBreak)
        {
            if(String.Equals(serviceName, "Twitch", StringComparison.OrdinalIgnoreCase))
            {
                // The method is found by name on the static class Twitch and must take exactly the
                // two storage arguments, or the call throws.
                typeof(Twitch).GetMethod(methodName).Invoke(null, new object[] { pParams, pResults });
            }
        }

        #endregion
    }
}
