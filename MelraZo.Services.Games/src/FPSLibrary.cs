/*
 * Declares managed entry points into the native PMManager.dll. Each call marshals its arguments
 * across and returns the library's int result unchanged.
 */
namespace MelraZo.Services.Games
{
	using System;
	using System.Runtime.InteropServices;
	using MelraZo.Services.Games.ProcessMonitorModel;

	static class FPSLibrary
	{
		private const string dllPath = "PMManager.dll";

		[DllImport(dllPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern int SetPathFilterEx(string path, UInt32 size);

		[DllImport(dllPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern int SetFullPathFilterEx(string path, UInt32 size);

		/// <summary>
		/// No CharSet or CallingConvention is set here, so both strings use the default ANSI
		/// marshaling instead of the UTF-16 used by most neighbours.
		/// </summary>
		[DllImport(dllPath)]
		public static extern int AddGameNameEx(string gameName, string matchedDir);

		[DllImport(dllPath, CallingConvention = CallingConvention.StdCall)]
		public static extern int SetProcessMonitorEnableEx(int enable);

		[DllImport(dllPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern int SetProcessMonitorCapturePathEx(string path);

		[DllImport(dllPath)]
		public static extern int InitModule([MarshalAs(UnmanagedType.I1)] bool enableProcessMonitor);

		/// <summary>
		/// Native code keeps only a function pointer, so the caller must keep cb referenced while
		/// callbacks can arrive.
		/// </summary>
		[DllImport(dllPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern int SetFPSCallbackFuncEx(ProcessMonitorModel.PFPSCallback cb);

		[DllImport(dllPath, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern int NotifyRIGSettingChangedEx(string action, string setting);
	}
}
