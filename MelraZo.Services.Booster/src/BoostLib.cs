/*
 * Declares the Boost.dll entry points called through P/Invoke, all StdCall with strings marshaled
 * as UTF-16. __InitModule is the only entry that passes the native side a configuration folder, a
 * name and description, and two managed callbacks, one for progress and one for crash reports.
 * __StartBoost and __Restore return an int and write a state value back through a ref int, which
 * UtilityHelper.ConvertToBoostState can map onto NativeBoostState. The three Get…Detail calls
 * share one pattern: the caller supplies a StringBuilder and passes its size by reference, while
 * each matching Set… call changes one entry by name or id.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MelraZo.Services.Booster
{
    public static class BoostLib
    {        
        /// <summary>
        /// Both delegates become native function pointers, and the pointer alone does not keep a
        /// delegate from being garbage-collected, so the caller must hold references to them for as
        /// long as Boost.dll may call back.
        /// </summary>
        [DllImport("Boost.dll", EntryPoint = "__InitModule", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __InitModule(string configDir, string powerName, string powerDescription, BoostProgressChangedCallback progressCallback,NativeDllCrashedCallback crashCallBack);

        /// <summary>
        /// boostState is passed by reference, so after the call it holds whatever the native side
        /// stored; NativeBoostState is a flags enum, so a value such as 3 maps to Normal | Boosted
        /// instead of failing.
        /// </summary>
        [DllImport("Boost.dll", EntryPoint = "__StartBoost", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __StartBoost(ref int boostState);

        [DllImport("Boost.dll", EntryPoint = "__Restore", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __Restore(ref int boostState);

        [DllImport("Boost.dll", EntryPoint = "__Stop", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern void __Stop();

        /*get method*/
        [DllImport("Boost.dll", EntryPoint = "__GetProcessesDetail", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __GetProcessesDetail(StringBuilder outputXMLBuffer, ref int bufferSize);

        /// <summary>
        /// Without MarshalAs, each bool crosses as a 4-byte Win32 BOOL, with false sent as 0 and
        /// true as 1.
        /// </summary>
        [DllImport("Boost.dll", EntryPoint = "__SetProcessesBoost", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __SetProcessesBoost(string name, bool inBlackList, bool needBoost);

        [DllImport("Boost.dll", EntryPoint = "__GetServicesDetail", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __GetServicesDetail(StringBuilder outputXMLBuffer, ref int bufferSize);

        [DllImport("Boost.dll", EntryPoint = "__SetServicesBoost", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __SetServicesBoost(string name, bool isThirdService, bool needBoost);

        [DllImport("Boost.dll", EntryPoint = "__GetOthersDetail", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __GetOthersDetail(StringBuilder outputXMLBuffer, ref int bufferSize);

        [DllImport("Boost.dll", EntryPoint = "__SetOthersBoost", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __SetOthersBoost(string id, bool needBoost);

        /// <summary>
        /// The game is handed over as an XML string, not as an int.
        /// </summary>
        [DllImport("Boost.dll", EntryPoint = "__SetGamePid", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __SetGamePid(string xmlString);

        [DllImport("Boost.dll", EntryPoint = "__IsBoosted", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __IsBoosted();

        [DllImport("Boost.dll", EntryPoint = "__ExitGameDesk", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __ExitGameDesk();

        [DllImport("Boost.dll", EntryPoint = "__ChangeConfigInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __ChangeConfigInfo(string currentUserConfigDir,bool autoMode);

        [DllImport("Boost.dll", EntryPoint = "__IsGameDeskTopEnable", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __IsGameDeskTopEnable();

        [DllImport("Boost.dll", EntryPoint = "__CheckExplorerEnable", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __CheckExplorerEnable();

        [DllImport("Boost.dll", EntryPoint = "__StopGetOperate", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern void __StopGetOperate();

        [DllImport("Boost.dll", EntryPoint = "__ReleaseModel", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern void __ReleaseModel();

        [DllImport("Boost.dll", EntryPoint = "__GetCpuUnparkBoost", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __GetCpuUnparkBoost();

        [DllImport("Boost.dll", EntryPoint = "__SetCpuUnparkBoost", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int __SetCpuUnparkBoost(bool isNeedBoost);
    }

    /// <summary>
    /// Must match the native callback exactly: StdCall and six ints in this order, since swapping
    /// two parameters would silently swap their values.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
    public delegate void BoostProgressChangedCallback(int progressPercentage, int currentFreedRAM, int currentOptimizedProcessCount, int totalOptimizedProcessCount, int currentSuspendedProcessesCount, int totalSuspendedProcessesCount);
}
