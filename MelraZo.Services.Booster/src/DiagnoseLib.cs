/*
 * Declares the Diagnose.dll entry points: InitModule registers crash and progress callbacks, and
 * StartDiagnose reports items through a ReportDiagnoseItemCallback.
 */
using System.Runtime.InteropServices;

namespace MelraZo.Services.Booster
{
    public static class DiagnoseLib
    {
        [DllImport("Diagnose.dll", EntryPoint = "InitModule", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int InitModule(NativeDllCrashedCallback dllCrashedCallback, ProgressChangedCallback progressChangedCallback);

        [DllImport("Diagnose.dll", EntryPoint = "FreeModule", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FreeModule();

        /// <summary>
        /// This delegate is separate from the InitModule ones and likewise must stay referenced
        /// while diagnosis may call it.
        /// </summary>
        [DllImport("Diagnose.dll", EntryPoint = "StartDiagnose", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int StartDiagnose(ReportDiagnoseItemCallback callback);

        [DllImport("Diagnose.dll", EntryPoint = "StopDiagnose", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        internal static extern int StopDiagnose();
    }
}
