/*
 * Receives named service calls through a COM interface and, for the Hitbox service, forwards each
 * one by reflection to the Hitbox method of that name that takes a parameter storage and a result
 * storage.
 */
using System;

using System.Runtime.InteropServices;

namespace Hitbox
{
	[Guid("5ECD8DD8-1DE0-4C25-8F8D-E4D6BE549993")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	public class XSplitService : XSplitServicesFrameworkLib.IXSplitServicesPrivateInstance
	{
		public void CallServiceMethod(
			string serviceName,
			string methodName,
			XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pParams,
			XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage pResults,
			long hEvBreak)
		{
			// Matching ignores case, so "hitbox" also dispatches; any other service name returns
			// without doing anything.
			if (String.Equals(serviceName, "Hitbox", StringComparison.OrdinalIgnoreCase))
			{
				typeof(Hitbox).GetMethod(
					methodName,
					new Type[]
					{
						typeof(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage),
						typeof(XSplitServicesFrameworkLib.IXSplitServicesPrivateStorage)
					}).Invoke(this, new object[] { pParams, pResults });
			}
		}
	}
}
