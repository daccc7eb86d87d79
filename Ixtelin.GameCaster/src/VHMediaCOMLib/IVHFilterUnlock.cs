/*
 * An embedded COM interop stub, marked TypeIdentifier for type equivalence. It exposes one
 * dispatch member taking two BSTR strings.
 */
using System;

namespace VHMediaCOMLib
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("13FD7D45-7323-4862-B716-E1EC786BA86D"), TypeIdentifier]
    public interface IVHFilterUnlock
    {
        [DispId(200)]
        void special_unlock([In, MarshalAs(UnmanagedType.BStr)] string param1, [In, MarshalAs(UnmanagedType.BStr)] string param2);
    }
}
