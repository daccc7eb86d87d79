using System;
using System.Reflection;

namespace MelraZo.Common.Common
{
    public static class DesktopHelper
    {
        /// <summary>
        /// Minimizes every window, like Win+D, through the Windows shell.
        /// </summary>
        public static void ShowDesktop()
        {
            Type shellType = Type.GetTypeFromProgID("Shell.Application");
            if (shellType == null) return;

            object shell = Activator.CreateInstance(shellType);
            shellType.InvokeMember("MinimizeAll", BindingFlags.InvokeMethod, null, shell, null);
        }
    }
}
