/*
 * Declares a late-bound COM dispatch interface whose default member is FullName and which exposes
 * a settable TargetPath, both marshalled as BSTR strings.
 */
using IWshRuntimeLibrary;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport()]
    [DefaultMember("FullName")]
    [Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        [DispId(0)]
        string FullName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][DispId(0)][return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// DispId 0x3ed on the getter is 1005 in hex, matching the setter and property ids.
        /// </summary>
        [DispId(1005)]
        string TargetPath { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)][DispId(0x3ed)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][DispId(1005)][param: MarshalAs(UnmanagedType.BStr), In()] set; }
    }
}
