/*
 * Keeps one shared detector that judges whether the user is idle from the smaller of two elapsed
 * times: the time since the last keyboard or mouse input Windows reports, and the time since the
 * last joystick message the main window received. Initialize must be called with a window that
 * already has a native handle. It hooks that window's messages, asks for HID device arrival and
 * removal broadcasts, and captures joysticks 1 and 2. Each device change retries the capture. A
 * one-shot timer, re-armed after each run, checks about once a second and raises IdleStateChanged
 * only when the state flips, while LogPrint receives diagnostic text.
 */
using MelraZo.Common.Common;
using MelraZo.Common.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
namespace MelraZo.Common.Common
{
    public class UserIdleStateDetector
    {
        #region joyGetPosEx constants

        /// <summary>
        /// Winmm joystick result codes; only JOYERR_NOERROR is ever compared against in this class.
        /// </summary>
        private const uint JOYERR_BASE = 160;
        private const uint JOYERR_NOERROR = (0);
        private const uint JOYERR_PARMS = (JOYERR_BASE + 5);
        private const uint JOYERR_NOCANDO = (JOYERR_BASE + 6);
        private const uint JOYERR_UNPLUGGED = (JOYERR_BASE + 7);
        /// <summary>
        /// The ids passed to joyGetPosEx and joySetCapture; only these two joysticks are probed or
        /// captured.
        /// </summary>
        private const uint JOYSTICKID1 = 0;
        private const uint JOYSTICKID2 = 1;

        private const uint JOY_RETURNX = 0x00000011;
        private const uint JOY_RETURNY = 0x00000021;
        private const uint JOY_RETURNZ = 0x00000041;
        private const uint JOY_RETURNR = 0x00000081;
        private const uint JOY_RETURNU = 0x00000101; /* axis 5 */
        private const uint JOY_RETURNV = 0x00000201; /* axis 6 */
        private const uint JOY_RETURNPOV = 0x00000401;
        private const uint JOY_RETURNBUTTONS = 0x00000801;
        private const uint JOY_RETURNRAWDATA = 0x00001001;
        private const uint JOY_RETURNPOVCTS = 0x00002001;
        private const uint JOY_RETURNCENTERED = 0x00004001;
        private const uint JOY_USEDEADZONE = 0x00008001;
        /// <summary>
        /// Combined request flags written into dwFlags before probing, so joyGetPosEx is asked for
        /// all six axes, the POV hat and the buttons.
        /// </summary>
        private const uint JOY_RETURNALL = (JOY_RETURNX | JOY_RETURNY | JOY_RETURNZ |
                    JOY_RETURNR | JOY_RETURNU | JOY_RETURNV |
                    JOY_RETURNPOV | JOY_RETURNBUTTONS);

        /* buttons */
        private const uint JOY_BUTTON1 = 0x00000001;
        private const uint JOY_BUTTON2 = 0x00000002;
        private const uint JOY_BUTTON3 = 0x00000004;
        private const uint JOY_BUTTON4 = 0x00000008;

        /* buttons have changed */
        private const uint JOY_BUTTON1CHG = 0x00000100;
        private const uint JOY_BUTTON2CHG = 0x00000200;
        private const uint JOY_BUTTON3CHG = 0x00000400;
        private const uint JOY_BUTTON4CHG = 0x00000800;

        /// <summary>
        /// Window messages winmm sends to the capture window for movement and button changes on
        /// joystick 1 or 2; WindowHook treats all eight the same way, as activity.
        /// </summary>
        private const uint MM_JOY1MOVE = 0x3A0;
        private const uint MM_JOY2MOVE = 0x3A1;
        private const uint MM_JOY1ZMOVE = 0x3A2;
        private const uint MM_JOY2ZMOVE = 0x3A3;
        private const uint MM_JOY1BUTTONDOWN = 0x3B5;
        private const uint MM_JOY2BUTTONDOWN = 0x3B6;
        private const uint MM_JOY1BUTTONUP = 0x3B7;
        private const uint MM_JOY2BUTTONUP = 0x3B8;

        /// <summary>
        /// dwSize must be set to the structure's own marshaled size before joyGetPosEx fills it in;
        /// DetectJoysitck does this and reuses one instance for both probes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct JOYINFOEX
        {
            public uint dwSize; // size of structure 
            public uint dwFlags; // flags to indicate what to return 
            public uint dwXpos; // x position 
            public uint dwYpos; // y position 
            public uint dwZpos; // z position 
            public uint dwRpos; // rudder/4th axis position 
            public uint dwUpos; // 5th axis position 
            public uint dwVpos; // 6th axis position 
            public uint dwButtons; // button states 
            public uint dwButtonNumber; // current button number pressed 
            public uint dwPOV; // point-of-view hat state 
            public uint dwReserved1; // reserved for communication between winmm driver 
            public uint dwReserved2; // reserved for future expansion 

            /// <summary>
            /// Lists the six axes, then the POV value, then the button bits and the button number,
            /// with groups split by semicolons.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0},{1},{2};{3},{4},{5};{6};{7},{8}",
                    dwXpos, dwYpos, dwZpos, dwRpos, dwUpos, dwVpos, dwPOV, dwButtons, dwButtonNumber);
            }
        };

        /// <summary>
        /// Decodes a packed joystick message: lparam holds x in its low 16 bits and y in its high
        /// 16 bits, and wparam holds button-down bits and button-changed bits.
        /// </summary>
        class GamepadEventArgs : EventArgs
        {
            /// <summary>
            /// The centre of the 0 to 65535 range that the 16-bit mask allows. Positions 32767 and
            /// 32768 both count as centred and leave both direction values at zero.
            /// </summary>
            public const int AxisMax = 32767;

            public GamepadEventArgs(int joystickID, int lparam, int wparam, bool isAxisChanged)
            {
                this.JoystickID = joystickID;

                var x = lparam & 0xFFFF;
                // The shift binds tighter than &, so this is (lparam >> 16) & 0xFFFF. The mask
                // drops the sign bits that an arithmetic shift brings in when lparam is negative.
                var y = lparam >> 16 & 0xFFFF;

                // At most one of Left and Right is set, as a distance from the centre. For
                // example, x = 0 gives Left 32767, x = 65535 gives Right 65535 - 32768 = 32767,
                // and x = 40000 gives Right 7232.
                if (x < AxisMax)
                    this.Left = AxisMax - x;
                else if (x > AxisMax + 1)
                    this.Right = x - (AxisMax + 1);

                // The y axis works the same way: values below the centre fill Up, and values above
                // 32768 fill Bottom.
                if (y < AxisMax)
                    this.Up = AxisMax - y;
                else if (y > AxisMax + 1)
                    this.Bottom = y - (AxisMax + 1);

                IsAxisChanged = isAxisChanged;
                // The low bits tell which of the four buttons are held, and the CHG masks below
                // tell which ones changed in this message.
                IsButtonADown = (wparam & JOY_BUTTON1) != 0;
                IsButtonBDown = (wparam & JOY_BUTTON2) != 0;
                IsButtonXDown = (wparam & JOY_BUTTON3) != 0;
                IsButtonYDown = (wparam & JOY_BUTTON4) != 0;
                IsButtonAChanged = (wparam & JOY_BUTTON1CHG) != 0;
                IsButtonBChanged = (wparam & JOY_BUTTON2CHG) != 0;
                IsButtonXChanged = (wparam & JOY_BUTTON3CHG) != 0;
                IsButtonYChanged = (wparam & JOY_BUTTON4CHG) != 0;
            }

            public int JoystickID { get; private set; }
            public int Up { get; private set; }
            public int Right { get; private set; }
            public int Bottom { get; private set; }
            public int Left { get; private set; }
            public bool IsAxisChanged { get; private set; }
            public bool IsButtonADown { get; private set; }
            public bool IsButtonBDown { get; private set; }
            public bool IsButtonXDown { get; private set; }
            public bool IsButtonYDown { get; private set; }
            public bool IsButtonAChanged { get; private set; }
            public bool IsButtonBChanged { get; private set; }
            public bool IsButtonXChanged { get; private set; }
            public bool IsButtonYChanged { get; private set; }
        };
        #endregion

        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        [DllImport("Kernel32.dll")]
        private static extern uint GetTickCount();

        /// <summary>
        /// joyGetPosEx and joySetCapture return a code that is tested against JOYERR_NOERROR, while
        /// joyGetNumDevs returns a count.
        /// </summary>
        [DllImport("Winmm.dll", SetLastError = true)]
        private static extern uint joyGetPosEx(uint uJoyID, ref JOYINFOEX pji);

        [DllImport("Winmm.dll", SetLastError = true)]
        private static extern uint joyGetNumDevs();

        [DllImport("Winmm.dll", SetLastError = true)]
        private static extern uint joyGetThreshold(uint uJoyID, ref uint puThreshold);

        [DllImport("Winmm.dll", SetLastError = true)]
        private static extern uint joySetThreshold(uint uJoyID, uint uThreshold);

        [DllImport("Winmm.dll", SetLastError = true)]
        private static extern uint joySetCapture(IntPtr hwnd, uint uJoyID, uint uPeriod, bool fChanged);

        [DllImport("Winmm.dll", SetLastError = true)]
        private static extern uint joyReleaseCapture(uint uJoyID);

        // device notify

        public const UInt32 WM_DEVICECHANGE = 0x0219;

        public const UInt32 DEVICE_NOTIFY_WINDOW_HANDLE = 0x00000000;
        public const UInt32 DEVICE_NOTIFY_SERVICE_HANDLE = 0x00000001;

        /// <summary>
        /// These are the WM_DEVICECHANGE wParam values WindowHook acts on; all other events are
        /// ignored.
        /// </summary>
        public const UInt32 DBT_DEVICEARRIVAL = 0x8000;
        public const UInt32 DBT_DEVICEREMOVECOMPLETE = 0x8004;
        public const UInt32 DBT_DEVTYP_DEVICEINTERFACE = 0x00000005;
        public const UInt32 DBT_DEVTYP_HANDLE = 0x00000006;
        public const UInt32 DBT_DEVTYP_OEM = 0x00000000;
        public const UInt32 DBT_DEVTYP_PORT = 0x00000003;
        public const UInt32 DBT_DEVTYP_VOLUME = 0x00000002;

        public static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        /// <summary>
        /// Class filter given to RegisterDeviceNotification, so device-interface broadcasts are
        /// requested for HID devices.
        /// </summary>
        public static readonly Guid GUID_DEVINTERFACE_HID = new Guid("4D1E55B2-F16F-11CF-88CB-001111000030"); 

        /// <summary>
        /// Only its layout matters here: dbch_devicetype sits 4 bytes in, which is where WindowHook
        /// reads the type before marshaling the full structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_HDR
        {
            public UInt32 dbch_size;
            public UInt32 dbch_devicetype;
            public UInt32 dbch_reserved;
        }

        /// <summary>
        /// cbSize must be set before GetLastInputInfo is called. dwTime is a GetTickCount value, so
        /// it runs on the same clock as _lastJoystickTick.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LASTINPUTINFO
        {
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 cbSize;
            [MarshalAs(UnmanagedType.U4)]
            public UInt32 dwTime;
        }

        /// <summary>
        /// Used both as the registration filter and as the shape of arrival and removal broadcasts.
        /// dbcc_name is read from a fixed 255-character inline buffer and becomes the key in
        /// _deviceStates.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public uint dbcc_size;
            public uint dbcc_devicetype;
            public uint dbcc_reserved;

            public Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient,
            ref DEV_BROADCAST_DEVICEINTERFACE NotificationFilter, UInt32 Flags);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern UInt32 UnregisterDeviceNotification(IntPtr hHandle);

        private static UserIdleStateDetector _instance = null;
        /// <summary>
        /// Milliseconds without input after which the user counts as idle; the 240000 default is
        /// replaced in the static constructor.
        /// </summary>
        private static readonly double _idleThreshold = 240000;
        /// <summary>
        /// Delay in milliseconds before each timer run.
        /// </summary>
        private static readonly int _keyboardMouseTickCheckPeriod = 1000;

        /// <summary>
        /// The window that joySetCapture binds joysticks to; Initialize sets it before any capture
        /// is tried.
        /// </summary>
        private IntPtr _mainWindowHandle = IntPtr.Zero;
        /// <summary>
        /// The last state reported through IdleStateChanged. It starts as not idle, so the first
        /// run raises the event only if the user is already idle.
        /// </summary>
        private bool _currentIsIdle = false;
        private System.Threading.Timer _keyboardMouseTickCheckTimer = null;
        private IntPtr _deviceChangeNotifyHandle = IntPtr.Zero;
        /// <summary>
        /// The last seen state for each device interface name: true after arrival and false after
        /// removal. Repeated broadcasts of the same state are ignored.
        /// </summary>
        private Dictionary<string, bool> _deviceStates = new Dictionary<string, bool>();
        /// <summary>
        /// The GetTickCount value of the latest joystick message. It stays 0 until one arrives,
        /// which makes the joystick time equal to the current tick and usually leaves the keyboard
        /// and mouse time as the minimum.
        /// </summary>
        private uint _lastJoystickTick = 0;
        /// <summary>
        /// These flags are set once capture succeeds and are never cleared in this class, so an id
        /// that was captured is not captured again.
        /// </summary>
        private bool _joystick1Registered = false;
        private bool _joystick2Registered = false;

        static UserIdleStateDetector()
        {
            // Static field initializers run first, so this overwrites the 240000 default. The
            // setting is scaled by 1000 into milliseconds, so 300 becomes 300000. The instance is
            // created after this assignment.
            _idleThreshold = Settings.Default.UserIdleThreshold * 1000;

            _instance = new UserIdleStateDetector();
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain the detector.
        /// </summary>
        private UserIdleStateDetector()
        {

        }

        public static UserIdleStateDetector Instance
        {
            get
            {
                return _instance;
            }
        }

        public event EventHandler<UserIdleStateChangedEventArgs> IdleStateChanged;

        /// <summary>
        /// Only KeyboardMouseTickCheckerProc calls this, so handlers run on a thread-pool thread,
        /// not on the UI thread.
        /// </summary>
        private void OnIdleStateChanged(bool isIdle)
        {
            var writableInfo = new UserIdleStateChangedEventArgs(isIdle);

            // The event's delegate is read once, so a handler removed during the call cannot turn
            // the invocation into a call on null.
            var handler = System.Threading.Volatile.Read(ref IdleStateChanged);

            handler?.Invoke(this, writableInfo);
        }

        public event EventHandler<UserIdleStateDetectorLogEventArgs> LogPrint;

        /// <summary>
        /// Called from the UI-thread hook, from the timer thread and from any caller of
        /// GetIdleTimeSpan, so LogPrint handlers may run on any of these threads.
        /// </summary>
        private void OnLogPrint(string content)
        {
            var writableInfo = new UserIdleStateDetectorLogEventArgs(content);

            var handler = System.Threading.Volatile.Read(ref LogPrint);

            handler?.Invoke(this, writableInfo);
        }

        public void Initialize(Window mainWindow)
        {
            // The window's native handle must already exist, because the HwndSource is looked up
            // from it.
            var source = HwndSource.FromHwnd((new WindowInteropHelper(mainWindow)).Handle);
            _mainWindowHandle = source.Handle;

            OnLogPrint("Add window message Hook.");
            // The hook is added before notifications are registered and joysticks are captured, so
            // device and MM_JOY messages sent to this window reach WindowHook.
            source.AddHook(WindowHook);

            var devBroadcastDeviceInterface = new DEV_BROADCAST_DEVICEINTERFACE();
            devBroadcastDeviceInterface.dbcc_size = (uint)Marshal.SizeOf(devBroadcastDeviceInterface);
            devBroadcastDeviceInterface.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            devBroadcastDeviceInterface.dbcc_classguid = GUID_DEVINTERFACE_HID;

            _deviceChangeNotifyHandle = RegisterDeviceNotification(source.Handle, ref devBroadcastDeviceInterface, DEVICE_NOTIFY_WINDOW_HANDLE);
            // A failure is only logged; initialization carries on, and joystick capture is still
            // tried once below.
            if (_deviceChangeNotifyHandle == IntPtr.Zero)
            {
                OnLogPrint("Register HID device change notify failed.");
            }
            else
            {
                OnLogPrint("Register HID device change notify success.");
            }

            OnLogPrint("Try to register joystick message notify.");
            // Needs _mainWindowHandle to be set above, since capture targets that window.
            RegisterJoystickIfNeed();

            OnLogPrint("Initialize keyboard and mouse tick checker timer.");
            // A period of -1 makes the timer fire once after 1000 ms. The callback re-arms it, so
            // runs never overlap.
            _keyboardMouseTickCheckTimer = new System.Threading.Timer(KeyboardMouseTickCheckerProc, null, _keyboardMouseTickCheckPeriod, -1);
        }

        public bool IsIdle()
        {
            // The comparison is inclusive: with the default 240000 ms threshold, exactly 240000 ms
            // without input already counts as idle.
            return GetIdleTimeSpan().TotalMilliseconds >= _idleThreshold;
        }

        public TimeSpan GetIdleTimeSpan()
        {
            // This stays 0 if GetLastInputInfo fails, which makes the minimum 0 and reports the
            // user as active.
            double k_t_w = 0;
            uint current_tick = GetTickCount();

            LASTINPUTINFO vLastInputInfo = new LASTINPUTINFO();
            vLastInputInfo.cbSize = (uint)Marshal.SizeOf(vLastInputInfo);
            if (GetLastInputInfo(ref vLastInputInfo))
            {
                // GetTickCount wraps around at UInt32.MaxValue ms, so a last input later than now
                // means the counter wrapped. For example, dwTime 4294967000 and current 500 give
                // 4294967295 - 4294967000 + 500 = 795. Neither branch underflows in uint
                // arithmetic.
                if (current_tick >= vLastInputInfo.dwTime)
                {
                    k_t_w = current_tick - vLastInputInfo.dwTime;
                }
                else
                {
                    k_t_w = UInt32.MaxValue - vLastInputInfo.dwTime + current_tick;
                }
            }
            else
            {
                OnLogPrint("GetIdleTimeSpan call GetLastInputInfo failed.");
            }

            double joy_t_w = 0;
            // The field is copied once because the UI-thread hook may update it while this runs on
            // the timer thread; the same value is then used for the comparison, the subtraction
            // and the log.
            uint last_joystick_tick = _lastJoystickTick;
            if (current_tick >= last_joystick_tick)
            {
                joy_t_w = current_tick - last_joystick_tick;
            }
            else
            {
                joy_t_w = UInt32.MaxValue - last_joystick_tick + current_tick;
            }

            // The most recent activity of either kind wins. For example, 300000 ms since the last
            // key press but 5000 ms since a joystick move gives 5000.
            var tick = Math.Min(k_t_w, joy_t_w);

            OnLogPrint($"Return idle timespan: mouse_keyboard_tick=({vLastInputInfo.dwTime},{k_t_w}), joystick_tick=({last_joystick_tick},{joy_t_w}), current_tick={current_tick}");

            return TimeSpan.FromMilliseconds(tick);
        }

        private void KeyboardMouseTickCheckerProc(object state)
        {
            var isIdle = IsIdle();
            OnLogPrint($"Check user idle state:{isIdle}");

            // Only changes are reported, so a user who stays idle causes one event, not one per
            // second.
            if (isIdle != _currentIsIdle)
            {
                _currentIsIdle = isIdle;

                OnLogPrint($"User idle state changed:{isIdle}");
                OnIdleStateChanged(isIdle);
            }

            // The timer is re-armed last, so the next check starts a full period after this one
            // ends.
            _keyboardMouseTickCheckTimer.Change(_keyboardMouseTickCheckPeriod, -1);
        }

        /// <summary>
        /// Never sets handled and always returns zero, so every message still goes on to its normal
        /// processing.
        /// </summary>
        private IntPtr WindowHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((uint)msg)
            {
                case WM_DEVICECHANGE:
                    {
                        switch ((uint)wParam.ToInt32())
                        {
                            case DBT_DEVICEARRIVAL:
                                {
                                    // Reads dbch_devicetype at offset 4 of the header before
                                    // assuming the larger device-interface layout; other broadcast
                                    // types are skipped.
                                    if (Marshal.ReadInt32(lParam + 4) == DBT_DEVTYP_DEVICEINTERFACE)
                                    {
                                        DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                                        // Acts only when the name is new or was last seen as
                                        // removed, so duplicate arrival broadcasts for one device
                                        // do not retry capture.
                                        if (!_deviceStates.ContainsKey(devBroadcastDeviceInterface.dbcc_name) || _deviceStates[devBroadcastDeviceInterface.dbcc_name] == false)
                                        {
                                            if (!_deviceStates.ContainsKey(devBroadcastDeviceInterface.dbcc_name))
                                            {
                                                _deviceStates.Add(devBroadcastDeviceInterface.dbcc_name, true);
                                            }
                                            else
                                            {
                                                _deviceStates[devBroadcastDeviceInterface.dbcc_name] = true;
                                            }

                                            OnLogPrint("Some HID device inserted.");
                                            // Capture is retried for any id not yet captured, as
                                            // the new HID device may be a joystick.
                                            RegisterJoystickIfNeed();
                                        }
                                    }

                                    break;
                                }

                            case DBT_DEVICEREMOVECOMPLETE:
                                {
                                    if (Marshal.ReadInt32(lParam + 4) == DBT_DEVTYP_DEVICEINTERFACE)
                                    {
                                        DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                                        // Acts when the name is unknown or was last seen as
                                        // present; an unknown name is recorded as removed.
                                        if (!_deviceStates.ContainsKey(devBroadcastDeviceInterface.dbcc_name) || _deviceStates[devBroadcastDeviceInterface.dbcc_name] == true)
                                        {
                                            if (!_deviceStates.ContainsKey(devBroadcastDeviceInterface.dbcc_name))
                                            {
                                                _deviceStates.Add(devBroadcastDeviceInterface.dbcc_name, false);
                                            }
                                            else
                                            {
                                                _deviceStates[devBroadcastDeviceInterface.dbcc_name] = false;
                                            }

                                            OnLogPrint("Some HID device removed.");
                                            RegisterJoystickIfNeed();
                                        }
                                    }

                                    break;
                                }

                            default:
                                {
                                    break;
                                }
                        }

                        break;
                    }

                case MM_JOY1MOVE:
                case MM_JOY2MOVE:
                case MM_JOY1ZMOVE:
                case MM_JOY2ZMOVE:
                case MM_JOY1BUTTONDOWN:
                case MM_JOY2BUTTONDOWN:
                case MM_JOY1BUTTONUP:
                case MM_JOY2BUTTONUP:
                    {
                        // Any move or button message from either joystick counts as activity.
                        // Using the same tick clock as GetLastInputInfo keeps the two elapsed
                        // times comparable.
                        _lastJoystickTick = GetTickCount();
                        break;
                    }

                default:
                    {
                        break;
                    }
            }

            return IntPtr.Zero;
        }

        private void RegisterJoystickIfNeed()
        {
            // Once both ids are captured, detection is skipped, and later device changes only add
            // a log line.
            if (_joystick1Registered && _joystick2Registered)
            {
                OnLogPrint("Joystick1 and joystick2 areadly registered.");
                return;
            }

            var connectedJoysticks = this.DetectJoysitck();

            if (!_joystick1Registered && connectedJoysticks.Contains(JOYSTICKID1))
            {
                // Success means JOYERR_NOERROR. On failure the flag stays clear, so the next
                // device change tries again if the joystick is still detected.
                if (joySetCapture(_mainWindowHandle, JOYSTICKID1, 0, true) == JOYERR_NOERROR)
                {
                    _joystick1Registered = true;
                    OnLogPrint("Register joystick1 message notify success.");
                }
                else
                {
                    OnLogPrint("Register joystick1 message notify failed.");
                }
            }

            if (!_joystick2Registered && connectedJoysticks.Contains(JOYSTICKID2))
            {
                if (joySetCapture(_mainWindowHandle, JOYSTICKID2, 0, true) == JOYERR_NOERROR)
                {
                    _joystick2Registered = true;
                    OnLogPrint("Register joystick2 message notify success.");
                }
                else
                {
                    OnLogPrint("Register joystick2 message notify failed.");
                }
            }
        }

        private uint[] DetectJoysitck()
        {
            var retJoysticks = new List<uint>();

            JOYINFOEX vJoystickInfo = new JOYINFOEX();
            // joyGetPosEx needs dwSize to be set, and the flags ask for all axes, the POV hat and
            // the buttons.
            vJoystickInfo.dwSize = (uint)Marshal.SizeOf(vJoystickInfo);
            vJoystickInfo.dwFlags = JOY_RETURNALL;

            // This is the number of joysticks the driver supports, not how many are plugged in.
            // Zero means no driver, and the method then returns an empty array.
            var maxDevNum = joyGetNumDevs();
            if (maxDevNum == 0)
            {
                OnLogPrint("Detect joystick failed, no driver available.");
                return retJoysticks.ToArray();
            }

            // A successful position read is taken to mean the joystick is connected.
            if (joyGetPosEx(JOYSTICKID1, ref vJoystickInfo) == JOYERR_NOERROR)
            {
                retJoysticks.Add(JOYSTICKID1);
                OnLogPrint("Detected joystick1 inserted.");
            }

            // Id 2 is probed only when the driver supports at least two joysticks; short-circuit
            // evaluation skips the call otherwise.
            if (maxDevNum >= 2 && joyGetPosEx(JOYSTICKID2, ref vJoystickInfo) == JOYERR_NOERROR)
            {
                retJoysticks.Add(JOYSTICKID2);
                OnLogPrint("Detected joystick2 inserted.");
            }

            if (retJoysticks.Count == 0)
            {
                OnLogPrint("Detected none joystick.");
            }

            return retJoysticks.ToArray();
        }
    }
}
