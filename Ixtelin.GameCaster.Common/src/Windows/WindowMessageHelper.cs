/*
 * Passes messages between windows with WM_COPYDATA. Sending serializes a payload to JSON,
 * percent-escapes it, and joins a GUID, a type and the payload with a fixed separator. The ANSI
 * text then goes to a window found by handle, process name or title. Receiving needs SetHandle to
 * hook a WPF window's message loop; each WM_COPYDATA is split back into a PipeData and raised
 * through MessageReceived. Cleanup removes the hook, and SetHandle calls it first when switching
 * windows.
 */
using Ixtelin.GameCaster.Common.Serializer;
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace Ixtelin.GameCaster.Common.Windows
{
  
    public class WindowMessageHelper
    {



        /// <summary>
        /// Kept in a field so that Cleanup can pass RemoveHook the same delegate instance that
        /// AddHook received.
        /// </summary>
        private HwndSourceHook _hook;
        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(
            IntPtr hWnd,         // handle to destination window 
            int Msg,             // message 
            int wParam,        // first message parameter 
            ref CopyDataStruct lParam    // second message parameter 
        );
        [DllImport("User32.dll", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(
            string lpClassName,  // class name 
            string lpWindowName  // window name 
        );
        /// <summary>
        /// EscapeDataString encodes the % and # in this sequence, so an escaped payload cannot
        /// contain it, but the GUID and type are sent as given.
        /// </summary>
        const string constSeparator = @")(*&^%$#";
        public event EventHandler<PipeData> MessageReceived;
        void RaiseMessageReceived(PipeData msg)
        {
            EventHandler<PipeData> handler = MessageReceived;
            if (handler != null)
            {
                handler(this, msg);
            }
        }

        public HwndSource HwndSource { get; private set; }
        public const int WM_COPYDATA = 0x004A;
        /// <summary>
        /// Mirrors the Win32 COPYDATASTRUCT; lpData is marshalled as a null-terminated ANSI string,
        /// which is why cbData counts one extra byte.
        /// </summary>
        public struct CopyDataStruct
        {
            public IntPtr dwData;       //user define message 
            public int cbData;          //the length of the string(*lpData)
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;       // buffer(lparam) 
        }

        /// <summary>
        /// The visual must belong to a window already shown, so that its presentation source is an
        /// HwndSource; returns that window's handle, or zero for a null visual.
        /// </summary>
        public IntPtr SetHandle(Visual visual)
        {
            if (visual == null)
                return IntPtr.Zero;

            if (HwndSource != null)
            {
                Cleanup();
            }
            _hook = WndProc;
            HwndSource = PresentationSource.FromVisual(visual) as HwndSource;


            HwndSource.AddHook(_hook);
            return HwndSource.Handle;
        }
        public IntPtr SetHandle(HwndSource hwndSource)
        {
            if (hwndSource == null)
                return IntPtr.Zero;

            if (HwndSource != null)
            {
                Cleanup();
            }
            _hook = WndProc;
            HwndSource = hwndSource;


            HwndSource.AddHook(_hook);
            return HwndSource.Handle;
        }
        /// <summary>
        /// Leaves handled false, so other hooks and default processing still see every message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_COPYDATA:
                    {
                        try
                        {
                            // lParam points to the sender's structure, which is valid only while
                            // this message is processed, so the string is copied out at once.
                            CopyDataStruct mystr = (CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct));
                            string temp = mystr.lpData;
                            // RemoveEmptyEntries drops an empty payload, so
                            // "id)(*&^%$#Start)(*&^%$#" gives two parts and a null DataInfo; text
                            // with fewer than two parts is ignored.
                            string[] obj = temp.Split(new string[] { constSeparator }, StringSplitOptions.RemoveEmptyEntries);
                            if (obj != null && obj.Length >= 2)
                            {
                                PipeData data = new PipeData { Guid = obj[0], Type = obj[1], DataInfo = obj.Length > 2 ? obj[2] : null };
                                if (!string.IsNullOrEmpty(data.DataInfo))
                                {
                                    // Reverses the sender's EscapeDataString, leaving the JSON
                                    // text.
                                    data.DataInfo = Uri.UnescapeDataString(data.DataInfo);
                                }
                                RaiseMessageReceived(data);
                            }

                        }
                        catch (Exception ex)
                        {
                        }

                        break;
                    }

            }

            return hwnd;
        }

        public void Cleanup()
        {
            // Returns at once when no hook is set, so it may be called again.
            if (HwndSource == null || _hook == null)
            {
                return;
            }
            HwndSource.RemoveHook(_hook);
            HwndSource = null;
            _hook = null;
        }


        public Task SendMessageByProcessAsync(string processName, string type, object data, Guid guid)
        {
            // Runs on a pool thread because SendMessage blocks until the receiving window has
            // processed the message.
            return Task.Run(() =>
            {
                string strdata = JsonHelper.JsonSerialize(data);
                // A null or empty serialization is left as is, and the message then ends right
                // after the second separator.
                if (!string.IsNullOrEmpty(strdata))
                {
                    strdata = Uri.EscapeDataString(strdata);
                }
                string msg = string.Format("{0}{1}{2}{3}{4}", guid, constSeparator, type, constSeparator, strdata);
                SendMessageByProcess(processName, msg);
            });
        }
        public Task SendMessageAsync(IntPtr hwnd, string type, object data, Guid guid)
        {
            return Task.Run(() =>
            {
                string strdata = JsonHelper.JsonSerialize(data);
                if (!string.IsNullOrEmpty(strdata))
                {
                    strdata = Uri.EscapeDataString(strdata);
                }
                string msg = string.Format("{0}{1}{2}{3}{4}", guid, constSeparator, type, constSeparator, strdata);
                SendMessage(hwnd, msg);
            });
        }
        private void SendMessage(string windowName, string strMsg)
        {
            if (strMsg == null)
            {
                return;
            }
            // FindWindow matches by window title only; a zero handle means no match, and nothing
            // is sent.
            IntPtr hwnd = FindWindow(null, windowName);
            SendMessage(hwnd, strMsg);
        }
        private void SendMessageByProcess(string processName, string strMsg)
        {
            if (strMsg == null)
            {
                return;
            }
            Process[] processes = Process.GetProcessesByName(processName);
            // Only the first process with this name is used; its MainWindowHandle is zero when it
            // has no main window, and the send then does nothing.
            if (processes.FirstOrDefault() == null)
            {
                return;
            }
            IntPtr hwnd = processes.FirstOrDefault().MainWindowHandle;

            SendMessage(hwnd, strMsg);
        }
        private void SendMessage(IntPtr hwnd, string msg)
        {
            if (hwnd == IntPtr.Zero)
                return;

            CopyDataStruct MyCds;
            MyCds.dwData = IntPtr.Zero;
            MyCds.lpData = msg;
            // The byte count uses the system ANSI code page to match the LPStr marshalling, plus
            // one byte for the terminating null.
            MyCds.cbData = Encoding.Default.GetByteCount(msg) + 1;

            int wParam = 0;
            SendMessage(hwnd, WM_COPYDATA, wParam, ref MyCds);
        }

    }
    /// <summary>
    /// One received message: Guid and Type as sent, and DataInfo as the unescaped payload, or null
    /// when none was sent.
    /// </summary>
    public class PipeData
    {
        public string Type { get; set; }
        public string DataInfo { get; set; }
        public string Guid { get; set; }
    }
}
