/*
 * Declares the Defrag.dll entry points, all StdCall with UTF-16 strings. InitModule takes a config
 * file path, a crash callback and a percentage progress callback; items are added as an XML string
 * and removed by target, while GetDefragData and StartDefrag return output through a
 * caller-supplied StringBuilder.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MelraZo.Services.Booster
{
    public static class DefragLib
    {
        /// <summary>
        /// The crash callback comes before the progress callback here, the reverse of
        /// BoostLib.__InitModule; both delegates must stay referenced while the module may call
        /// them.
        /// </summary>
        [DllImport("Defrag.dll", EntryPoint = "InitModule", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int InitModule(string configFilePath,NativeDllCrashedCallback crashedCallBack, ProgressChangedCallback defragProgressCallback);

        [DllImport("Defrag.dll", EntryPoint = "FreeModule", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FreeModule();

        [DllImport("Defrag.dll", EntryPoint = "AddDefragItem", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int AddDefragItem(string intputXml);

        [DllImport("Defrag.dll", EntryPoint = "DeleteDefragItem", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int DeleteDefragItem(string defragTarget);

        [DllImport("Defrag.dll", EntryPoint = "GetDefragData", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int GetDefragData(StringBuilder outputXml, ref int bufferSize);

        /// <summary>
        /// bufferSize is passed by reference, so the native side can read the buffer size and write
        /// back a new value.
        /// </summary>
        [DllImport("Defrag.dll", EntryPoint = "StartDefrag", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int StartDefrag(string defragTarget, StringBuilder outputXml, ref int bufferSize);

        [DllImport("Defrag.dll", EntryPoint = "StopDefrag", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int StopDefrag();

        [DllImport("Defrag.dll", EntryPoint = "CheckIsSSDDevice", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int CheckIsSSDDevice(string defragPath);
    }
}
