/*
 * Managed layouts of two shell32 structures for P/Invoke. Sequential layout with CharSet.Auto
 * marshals the strings as Unicode on NT-based Windows, and the field order must match the native
 * one exactly.
 */
namespace MelraZo.Modules.Games
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// SHFILEINFO of shell32 SHGetFileInfo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct FileInfomation
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        /// <summary>
        /// 260 and 80 are the native fixed buffer lengths in characters. These strings are copied
        /// inline into the structure, not passed as pointers.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    /// <summary>
    /// SHELLEXECUTEINFO of shell32 ShellExecuteEx.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SHELLEXECUTEINFO
    {
        /// <summary>
        /// The caller must set cbSize to the marshalled size of this struct before the call.
        /// </summary>
        public int cbSize;
        /// <summary>
        /// The fMask flags decide which optional fields are read or filled in, such as hProcess.
        /// </summary>
        public uint fMask;
        public IntPtr hwnd;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpVerb;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpFile;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpParameters;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpDirectory;
        public int nShow;
        public IntPtr hInstApp;
        public IntPtr lpIDList;
        [MarshalAs(UnmanagedType.LPTStr)]
        public string lpClass;
        public IntPtr hkeyClass;
        public uint dwHotKey;
        public IntPtr hIcon;
        public IntPtr hProcess;
    }
}
