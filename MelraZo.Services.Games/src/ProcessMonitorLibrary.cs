/*
 * Declares three stdcall entry points into ProcessMonitor.dll. Two of them hand managed delegates
 * to native code, which calls back through them.
 */
namespace MelraZo.Services.Games
{
	using System.Runtime.InteropServices;
	using MelraZo.Services.Booster;

	static class ProcessMonitorLibrary
	{
		[DllImport("ProcessMonitor.dll",CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		internal static extern int InitModule(NativeDllCrashedCallback callBack);
		
		/// <summary>
		/// Keep callBack referenced while monitoring runs, because native code holds only its
		/// pointer.
		/// </summary>
		[DllImport("ProcessMonitor.dll",CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		internal static extern int Start(ProcessStateChangedCallback callBack);

		[DllImport("ProcessMonitor.dll",CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		internal static extern int Stop();
	}
}
