/*
 * Declares the COM storage interface that carries a call's parameters and results as string values
 * looked up by name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace XSplitServicesFrameworkLib
{
	[ComImport]
	[Guid("C1EE6528-71DC-4076-9C10-E42467461EB5")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IXSplitServicesPrivateStorage
	{
		/// <summary>
		/// Both the name and the value are marshalled as BSTR strings, in both directions.
		/// </summary>
		[IndexerName("Property")]
		[DispId(1610678272)]
		string this[[In, MarshalAs(UnmanagedType.BStr)] string Name]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}
	}
}
