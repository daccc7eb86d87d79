/*
 * An IUnknown-based COM stub. EnumUpdate takes a pid, which defaults to 0 when omitted, and
 * returns a BSTR. Declaration order sets the vtable slots, so the members must stay in this order.
 */
using System;

namespace VHMediaCOMLib
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("616D78EC-6DC5-4014-B756-5E256A0C741A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
    public interface IXSplitGameSourceEnum
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        string EnumUpdate([In] uint pid = 0);

        [DispId(3)]
        string UniqueID { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }
}
