/*
 * An IUnknown COM callback interface whose OnFrame receives an overlay frame object as an
 * interface pointer.
 */
using System;

namespace VHMediaCOMLib
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("6504A1E2-4214-4F51-8651-2F4DC43229C6"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier]
    public interface IXSplitGameSourceWebOverlayCustom
    {
        void OnFrame([In, MarshalAs(UnmanagedType.Interface)] IXSplitGameSourceWebOverlayFrame pFrame);
    }
}
