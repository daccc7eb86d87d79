// Stands in for the WshShell coclass of the Windows Script Host interop (wshom.ocx, ProgID "WScript.Shell").
// CreateShortcut is called late-bound; the object returned is the COM shortcut, which callers cast to
// IWshShortcut (declared beside them) to read TargetPath.
using System;
using System.Reflection;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        private readonly Type shellType;
        private readonly object shell;

        public WshShell()
        {
            shellType = Type.GetTypeFromProgID("WScript.Shell", true);
            shell = Activator.CreateInstance(shellType);
        }

        /// <summary>
        /// Opens (or prepares) the .lnk/.url file at pathLink.
        /// </summary>
        public object CreateShortcut(string pathLink)
        {
            return shellType.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { pathLink });
        }
    }
}
