/*
 * Declares the Tweaks.dll entry points, StdCall with UTF-16 strings. __InitModule takes a database
 * file path and a crash callback; tweak data comes back through a caller-sized StringBuilder, and
 * changes go in either as an XML string or one code at a time through __SetTweakData.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MelraZo.Services.Booster
{
    internal static class TweakLib
    {
        /// <summary>
        /// Keep the crash delegate referenced for as long as the native module may call it.
        /// </summary>
        [DllImport("Tweaks.dll", EntryPoint = "__InitModule", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __InitModule(string dbFilePath, NativeDllCrashedCallback crashedCallBack);

        [DllImport("Tweaks.dll", EntryPoint = "__FreeModule", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __FreeModule();

        /// <summary>
        /// The bool result is marshaled from a 4-byte Win32 BOOL by default, so any nonzero native
        /// value reads as true.
        /// </summary>
        [DllImport("Tweaks.dll", EntryPoint = "__HasBeenOptimised", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern bool __HasBeenOptimised();

        [DllImport("Tweaks.dll", EntryPoint = "__GetTweakData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __GetTweakData(StringBuilder outXml, ref int bufferSize);

        [DllImport("Tweaks.dll", EntryPoint = "__StartTweak", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __StartTweak(string inputXml);

        [DllImport("Tweaks.dll", EntryPoint = "__ImportTweaksToDB", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __ImportTweaksToDB(string inputXml);

        [DllImport("Tweaks.dll", EntryPoint = "__RestoreToBeforeOptimize", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __RestoreToBeforeOptimize();

        [DllImport("Tweaks.dll", EntryPoint = "__RestoreToWindowsDefault", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __RestoreToWindowsDefault();

        /// <summary>
        /// isSelected crosses as a 4-byte BOOL, like each unannotated bool parameter in these
        /// declarations.
        /// </summary>
        [DllImport("Tweaks.dll", EntryPoint = "__SetTweakData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __SetTweakData(string code, string newValue, bool isSelected);
    }
}
