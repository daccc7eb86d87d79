/*
 * Defines the types shared with PMManager.dll: the callback signature, the fixed-layout record its
 * pointer refers to, and enums for result codes and event kinds. The layout attributes let a
 * receiver copy AppletPipeData out of that pointer with Marshal.PtrToStructure.
 */
namespace MelraZo.Services.Games.ProcessMonitorModel
{
	using System;
	using System.ComponentModel.Composition;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Called by PMManager.dll with a pointer to an AppletPipeData; eFPSEvent in protocol tells what it carries.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
	public delegate void PFPSCallback(IntPtr pipeData);

	public class MonitorProcess {
		public string Pid { get; set; }
		public string Path { get; set; }
		public int Startup { get; set; }
	}
	
	/// <summary>
	/// Pack = 1 removes padding, so protocol sits at offset 0, pId at 1 and webcamWnd at 5.
	/// webcamWnd takes 4 or 8 bytes depending on process bitness, which shifts every later field.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
	public struct AppletPipeData {
		public byte protocol;
		public UInt32 pId;
		public IntPtr webcamWnd;
		public int x, y, width, height;
		/// <summary>
		/// ByValTStr embeds a fixed 260-char buffer (520 UTF-16 bytes). Text is read up to the
		/// first null.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string picPath;
		public uint key;
		public int ctrl, alt, shift;
		[MarshalAs(UnmanagedType.I1)]
		public bool windowedFlag;
		[MarshalAs(UnmanagedType.I1)]
		public bool recordAudioFlag;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string type;
		/// <summary>
		/// The same inline form, 1024 chars or 2048 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		public string setting;
	}

	public enum NativeOperateResult {
		Success = 0,
		Exception = 1,
		Unknown = 2,
		Busy = 3,
		IsNotinitialized = 4,
		True = 5,
		False = 6,
		FileNotExist = 10,
		InvalidLink = 11,
		InvalidDir = 12,
		IsUninstallApp = 13,
		InvalidField = 14,
		InvalidParams = 15,
		InvalidCode = 16,
		ErrorInvalidFileFormat = 17,
		BufferTooSmall = 20,
		InvalidXml = 21,
		GameAlreadyAdded = 30,
		DownloadFailed = 41,
		EmptyUpdateerIni = 90,
		CrypteNotFind = 91,
	};

	/// <summary>
	/// Matches NativeOperateResult value for value, so a cast between the two keeps the meaning.
	/// </summary>
	public enum OperateResult {
		Success = 0,
		Exception = 1,
		Unknown = 2,
		Busy = 3,
		IsNotinitialized = 4,
		True = 5,
		False = 6,
		FileNotExist = 10,
		InvalidLink = 11,
		InvalidDir = 12,
		IsUninstallApp = 13,
		InvalidField = 14,
		InvalidParams = 15,
		InvalidCode = 16,
		ErrorInvalidFileFormat = 17,
		BufferTooSmall = 20,
		InvalidXml = 21,
		GameAlreadyAdded = 30,
		DownloadFailed = 41,
		EmptyUpdateerIni = 90,
		CrypteNotFind = 91,
	};

	/// <summary>
	/// Unnumbered members count on from the previous one: SET_STREAMING_HOTKEY is 13, and NONE is
	/// 104, which still fits the byte-sized protocol field.
	/// </summary>
	public enum eFPSEvent {
		SCREEN_CAPTURE,
		SCREEN_CAPTURE_WINDOWED,
		VIDEO_RECORD,
		VIDEO_RECORD_STOP,
		STREAMING,
		STREAMING_STOP,
		WINDOWED_REGION,
		FPS,
		WEBCAM,

		SET_SCREEN_CAPTURE_HOTKEY,
		SET_SCREEN_CAPTURE_WINDOWED,
		SET_VIDEO_RECORD_HOTKEY,
		SET_RECORD_AUDIO,
		SET_STREAMING_HOTKEY,

		JS_TO_CORTEX = 100,
		FPS_TO_CORTEX,
		PID_AND_PATH,
		GAME_DETACH,
		NONE,
	};
}
