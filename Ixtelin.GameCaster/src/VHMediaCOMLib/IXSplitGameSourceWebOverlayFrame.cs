/*
 * An IUnknown COM frame accessor that returns the size through out parameters, the raw data as a
 * native pointer, and a timestamp. Its vtable order must be kept.
 */
using System;

namespace VHMediaCOMLib
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("522175F8-27CC-440F-B26B-6A029789CE96"), TypeIdentifier]
    public interface IXSplitGameSourceWebOverlayFrame
    {
        void GetSize(out uint pWidth, out uint pHeight);
        IntPtr GetData();
        uint GetTimestamp();
    }
}
