/*
 * Wraps a native window as a managed object: each native callback signature is mirrored by a
 * private delegate type, and each callback is surfaced as a .NET event through a matching
 * protected raiser. State comes from two places. Some values are cached in fields (visibility,
 * alpha, minimum size, drag settings). Others are read live from the native side on every access
 * (in-game state, overlay input mode, extended window styles, game process id). A static map keyed
 * by window pointer lets code that only has a native handle find the owning instance. Explicit
 * disposal, finalization and Destroy all funnel into ReleaseNativeResources.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Ixtelin.RIG
{
    public partial class RigWindow : IDisposable
    {
        #region Structures and constants
        // Window message constants
        private const uint WM_CLOSE = 0x10;
        /// <summary>
        /// Index passed to GetWindowLongW to read the extended window style word; TopMost and
        /// ShowInTaskbar test single bits of that word.
        /// </summary>
        private const int GWL_EXSTYLE = -20;
        /// <summary>
        /// Extended style bit that is set when the window is kept above non-topmost windows.
        /// </summary>
        private const int WS_EX_TOPMOST = 0x8;
        /// <summary>
        /// Extended style bit for a tool window, which the taskbar does not show; ShowInTaskbar
        /// treats its absence as meaning the window is in the taskbar.
        /// </summary>
        private const int WS_EX_TOOLWINDOW = 0x80;

        /// <summary>
        /// Delegate types whose signatures must match the native callbacks exactly; changing a
        /// parameter type or order changes how arguments are marshaled.
        /// </summary>
        private delegate void AddressChangedHandler(string address);
        /// <summary>
        /// The return value is marshaled as a single byte instead of the default four-byte Win32
        /// BOOL, so the native side must read it as a one-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool ConsoleMessageHandler(IntPtr browser, string message, string source, int line);
        private delegate void HotkeyNotificationHandler(IntPtr hWnd, int id, int mods, int vkey);
        /// <summary>
        /// Bool parameters marked U1 are read from one byte; without the attribute the marshaler
        /// would read four bytes and could see garbage in the upper bytes.
        /// </summary>
        private delegate void InGameStateChangeHandler(IntPtr hWnd, IntPtr browser,
            [MarshalAs(UnmanagedType.U1)] bool inGameState, IntPtr hGameWindow);
        private delegate void KeyPressedHandler(IntPtr hWnd, uint nMsg, ushort usVKey);
        private delegate void LoadEndHandler(IntPtr browser, IntPtr frame, int httpStatusCode);
        private delegate void LoadErrorHandler(IntPtr browser, IntPtr frame, CefErrorCode errorCode,
            string errorText, string failedUrl);
        private delegate void LoadStartedHandler(IntPtr browser, IntPtr frame);
        private delegate void LoadingStateChangeHandler(IntPtr browser,
            [MarshalAs(UnmanagedType.U1)] bool isLoading,
            [MarshalAs(UnmanagedType.U1)] bool canGoBack,
            [MarshalAs(UnmanagedType.U1)] bool canGoForward);
        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool MessageHandler(IntPtr message);
        private delegate void MouseButtonPressedHandler(IntPtr hWnd, ushort usButton, ushort usState);
        private delegate void NotifyFpsHandler(IntPtr hWnd, uint fps);
        private delegate void NotifyOIMStateChangeHandler(IntPtr hWnd,
            [MarshalAs(UnmanagedType.U1)] bool enabled, IntPtr hWndTop);
        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool NotifyPopupRequestedHandler(string url);
        private delegate void NotifyTopWindowChangeHandler(IntPtr hWnd);
        /// <summary>
        /// Point is a value type, so the native side passes the coordinates by value rather than
        /// through a pointer.
        /// </summary>
        private delegate void PositionChangedHandler(IntPtr hWnd, Point newPosition);
        private delegate void ServerShuttingDownHandler(IntPtr hWnd,
            [MarshalAs(UnmanagedType.U1)] bool bySetup);
        private delegate void ServerStartingHandler(IntPtr hWnd);
        [return: MarshalAs(UnmanagedType.U1)]
        private delegate bool SetDragRectsHandler(IntPtr hWnd);
        private delegate void StatusMessageHandler(IntPtr browser, string message);
        private delegate void TitleChangedHandler(IntPtr browser, string title);
        private delegate void TouchHandler(IntPtr hWnd, uint ContactId, int LastX, int LastY, uint Events);
        /// <summary>
        /// Unlike the other callbacks, this one returns an int and also receives a separate pointer
        /// named consumed.
        /// </summary>
        private delegate int WndProcHandler(IntPtr hWnd, uint msg, uint wParam, int lParam, IntPtr consumed);
        #endregion

        #region Private members
        // Only used to provide access to windows given their pointer
        private static readonly Dictionary<IntPtr, RigWindow> m_windows = 
            new Dictionary<IntPtr, RigWindow>();
        
        #region Delegate Handlers
        /// <summary>
        /// These fields give each callback delegate a managed reference that lives as long as this
        /// object does. A delegate handed to native code must stay reachable for as long as native
        /// code may call it.
        /// </summary>
        private InGameStateChangeHandler InGameStateChange_handler;
        private HotkeyNotificationHandler HotkeyNotification_handler;
        private TouchHandler Touch_handler;
        private KeyPressedHandler KeyPressed_handler;
        private MouseButtonPressedHandler MouseButtonPressed_handler;
        private ServerStartingHandler ServerStarting_handler;
        private ServerShuttingDownHandler ServerShuttingDown_handler;
        private LoadingStateChangeHandler LoadingStateChange_handler;
        private SetDragRectsHandler SetDragRects_handler;
        private NotifyTopWindowChangeHandler NotifyTopWindowChange_handler;
        private NotifyOIMStateChangeHandler NotifyOIMStateChange_handler;
        private NotifyPopupRequestedHandler NotifyPopupRequested_handler;
        private AddressChangedHandler AddressChanged_handler;
        private ConsoleMessageHandler ConsoleMessage_handler;
        private StatusMessageHandler StatusMessage_handler;
        private TitleChangedHandler TitleChanged_handler;
        private LoadEndHandler LoadEnd_handler;
        private LoadErrorHandler LoadError_handler;
        private LoadStartedHandler LoadStarted_handler;
        private NotifyFpsHandler NotifyFps_handler;
        private PositionChangedHandler PositionChanged_handler;
        private WndProcHandler WndProc_handler;
        private MessageHandler Message_handler;
        #endregion Delegate Handlers

        // Window pointer
        private IntPtr m_hwnd = IntPtr.Zero;

        private IntPtr m_callbackHelper = IntPtr.Zero;

        // Dynamic settings
        private bool m_registered;
        /// <summary>
        /// Cached flag returned by IsVisible. The property getter does not query the native window.
        /// </summary>
        private bool m_visible;
        /// <summary>
        /// Returned as-is by the Alpha property; nothing in this class part assigns it.
        /// </summary>
        private byte m_alpha;

        // Callbacks settings
        private bool m_allowConsoleMessages;
        /// <summary>
        /// These two settings are exposed read-only through AllowResizeWithGrip and RenderOffFocus.
        /// </summary>
        private bool m_allowResizeWithGrip;
        private bool m_renderOffFocus;

        // Draggable regions
        private bool m_fullWindowDrag;

        /// <summary>
        /// Collection of registered hotkey ids.
        /// </summary>
        private readonly List<Int32> m_unregisterIds; 
        /// <summary>
        /// Readonly, so the collection instance returned by DragRects never changes; callers edit
        /// its contents instead. HandleDragRectsChanged has the collection-changed signature and
        /// responds by calling ResetDragRects.
        /// </summary>
        private readonly ObservableCollection<Rectangle> m_dragRects;

        // Cached information (don't want to query too often)
        private Size m_minimumSize;

        /// <summary>
        /// Maps a string key to a MessageDelegate, so each key holds at most one delegate.
        /// </summary>
        private readonly Dictionary<string, MessageDelegate> m_messageDelegates;
        #endregion Private members

        #region Events
        /// <summary>
        /// Public events raised through the protected raise_ methods below, one raiser per event.
        /// </summary>
        public event EventHandler<InGameStateChangedEventArgs> InGameStateChanged;
        public event EventHandler<HotKeyEventArgs> HotKeyPressed;
        public event EventHandler<TouchEventArgs> Touched;
        public event EventHandler<KeyPressedEventArgs> KeyPressed;
        public event EventHandler<MouseButtonPressedEventArgs> MouseButtonPressed;

        public event EventHandler ServerStarting;
        public event EventHandler<ServerStoppingEventArgs> ServerStopping;
        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;
        public event EventHandler<SetDragRectsEventArgs> SetDragRects;
        public event EventHandler<TopWindowChangedEventArgs> TopWindowChanged;
        public event EventHandler<OIMStateChangedEventArgs> OIMStateChanged;
        public event EventHandler<PopupRequestedEventArgs> PopupRequested;

        // Callback events
        public event EventHandler<AddressChangedEventArgs> AddressChanged;
        public event EventHandler<StatusMessageEventArgs> StatusMessage;
        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public event EventHandler<LoadedEventArgs> Loaded;
        public event EventHandler<LoadErrorEventArgs> LoadError;
        public event EventHandler LoadStarted;
        public event EventHandler<NotifyFpsEventArgs> NotifyFps;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        public event EventHandler Closing;

        #endregion

        #region Event raisers
        /// <summary>
        /// Each raiser copies the event to a local first. Because of that, a subscriber removed
        /// between the null check and the call cannot cause a NullReferenceException. With no
        /// subscribers the raiser does nothing.
        /// </summary>
        protected void raise_InGameStateChanged(object sender, InGameStateChangedEventArgs e)
        {
            EventHandler<InGameStateChangedEventArgs> handler = InGameStateChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_HotKeyPressed(object sender, HotKeyEventArgs e)
        {
            EventHandler<HotKeyEventArgs> handler = HotKeyPressed;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_Touched(object sender, TouchEventArgs e)
        {
            EventHandler<TouchEventArgs> handler = Touched;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_KeyPressed(object sender, KeyPressedEventArgs e)
        {
            EventHandler<KeyPressedEventArgs> handler = KeyPressed;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_MouseButtonPressed(object sender, MouseButtonPressedEventArgs e)
        {
            EventHandler<MouseButtonPressedEventArgs> handler = MouseButtonPressed;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_ServerStarting(object sender, EventArgs e)
        {
            EventHandler handler = ServerStarting;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_ServerStopping(object sender, ServerStoppingEventArgs e)
        {
            EventHandler<ServerStoppingEventArgs> handler = ServerStopping;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_LoadingStateChanged(object sender, LoadingStateChangedEventArgs e)
        {
            EventHandler<LoadingStateChangedEventArgs> handler = LoadingStateChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_SetDragRects(object sender, SetDragRectsEventArgs e)
        {
            EventHandler<SetDragRectsEventArgs> handler = SetDragRects;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_TopWindowChanged(object sender, TopWindowChangedEventArgs e)
        {
            EventHandler<TopWindowChangedEventArgs> handler = TopWindowChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_OIMStateChanged(object sender, OIMStateChangedEventArgs e)
        {
            EventHandler<OIMStateChangedEventArgs> handler = OIMStateChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_PopupRequested(object sender, PopupRequestedEventArgs e)
        {
            EventHandler<PopupRequestedEventArgs> handler = PopupRequested;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_AddressChanged(object sender, AddressChangedEventArgs e)
        {
            EventHandler<AddressChangedEventArgs> handler = AddressChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_StatusMessage(object sender, StatusMessageEventArgs e)
        {
            EventHandler<StatusMessageEventArgs> handler = StatusMessage;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_TitleChanged(object sender, TitleChangedEventArgs e)
        {
            EventHandler<TitleChangedEventArgs> handler = TitleChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_Loaded(object sender, LoadedEventArgs e)
        {
            EventHandler<LoadedEventArgs> handler = Loaded;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_LoadError(object sender, LoadErrorEventArgs e)
        {
            EventHandler<LoadErrorEventArgs> handler = LoadError;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_LoadStarted(object sender, EventArgs e)
        {
            EventHandler handler = LoadStarted;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_NotifyFps(object sender, NotifyFpsEventArgs e)
        {
            EventHandler<NotifyFpsEventArgs> handler = NotifyFps;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            EventHandler<PositionChangedEventArgs> handler = PositionChanged;
            if (handler != null)
                handler(sender, e);
        }

        protected void raise_Closing(object sender, EventArgs e)
        {
            EventHandler handler = Closing;
            if (handler != null)
                handler(sender, e);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Static and uncached: every read calls into the native library, so the value reflects the
        /// native state at that moment.
        /// </summary>
        public static bool IsInGame
        {
            get { return NativeMethods.IGL_GetInGameState(); }
        }

        /// <summary>
        /// Also queried from native code on every read rather than stored.
        /// </summary>
        public static bool OverlayInputActive
        {
            get { return NativeMethods.IGL_GetOverlayInputMode(); }
        }

        /// <summary>
        /// Reports the m_registered flag; there is no setter, so it changes only through code that
        /// assigns that field.
        /// </summary>
        public bool ShowInGame
        {
            get { return m_registered; }
        }

        public byte Alpha
        {
            get { return m_alpha; }
        }

        /// <summary>
        /// The setter only routes to Show or Hide, while the getter returns the stored m_visible
        /// flag; the two agree only when those methods keep the flag current.
        /// </summary>
        public bool IsVisible
        {
            get { return m_visible; }
            set
            {
                if (value)
                    Show();
                else
                    Hide();
            }
        }

        public IntPtr Handle
        {
            get { return m_hwnd; }
        }

        public bool AllowConsoleMessages
        {
            get { return m_allowConsoleMessages; }
            set { m_allowConsoleMessages = value; }
        }

        public bool AllowResizeWithGrip
        {
            get { return m_allowResizeWithGrip; }
        }

        public bool RenderOffFocus
        {
            get { return m_renderOffFocus; }
        }

        /// <summary>
        /// The setter never shrinks the window, it only grows a dimension that is too small.
        /// Example: with a current size of 250x400 and a new minimum of 300x200, Width becomes 300
        /// and Height stays 400.
        /// </summary>
        public Size MinimumSize
        {
            get { return m_minimumSize; }
            set
            {
                m_minimumSize = value;
                // Width and Height are checked and set separately, so a window smaller in both
                // directions is resized in two steps.
                if (Width < m_minimumSize.Width)
                    Width = m_minimumSize.Width;
                if (Height < m_minimumSize.Height)
                    Height = m_minimumSize.Height;
            }
        }

        /// <summary>
        /// The drag regions are rebuilt only when the value really changes; assigning the current
        /// value does nothing.
        /// </summary>
        public bool FullWindowDrag
        {
            get { return m_fullWindowDrag; }
            set
            {
                if (value != m_fullWindowDrag)
                {
                    m_fullWindowDrag = value;
                    ResetDragRects();
                }
            }
        }

        public ObservableCollection<Rectangle> DragRects
        {
            get { return m_dragRects; }
        }

        /// <summary>
        /// Read live from the extended style word. Example: a style of 0x88 ANDed with 0x8 gives 8,
        /// which is nonzero, so the result is true. There is no setter.
        /// </summary>
        public bool TopMost
        {
            get { return (NativeMethods.GetWindowLongW(m_hwnd, GWL_EXSTYLE) & WS_EX_TOPMOST) != 0; }
        }

        /// <summary>
        /// The getter inspects the tool-window bit. Example: a style of 0x80 gives 0x80 &amp; 0x80
        /// = 0x80, not zero, so the result is false. The setter delegates to native container
        /// functions, and the getter shows their effect only through the style bit.
        /// </summary>
        public bool ShowInTaskbar
        {
            get { return (NativeMethods.GetWindowLongW(m_hwnd, GWL_EXSTYLE) & WS_EX_TOOLWINDOW) == 0; }
            set
            {
                if (value)
                    NativeMethods.IGL_SetTaskBarContainer(m_hwnd);
                else
                    NativeMethods.IGL_SetNoTaskBarContainer(m_hwnd);
            }
        }

        /// <summary>
        /// The native process id is cast to int on every read.
        /// </summary>
        public int GamePid
        {
            get { return (int)NativeMethods.IGL_GetGamePid(); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// PostMessageW queues WM_CLOSE and returns at once, so the window is closed later by its
        /// message loop, not before Close returns.
        /// </summary>
        public void Close()
        {
            NativeMethods.PostMessageW(m_hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Convenience overload that forwards to the four-argument RegisterHotKey, passing true as
        /// the last argument.
        /// </summary>
        public void RegisterHotKey(int id, KeyModifier mods, Keys key)
        {
            RegisterHotKey(id, mods, key, true);
        }

        /// <summary>
        /// Overridable hook with the raw message, wParam and lParam; the base implementation
        /// returns false for every message.
        /// </summary>
        protected virtual bool WndProc(uint msg, uint wParam, int lParam)
        {
            return false;
        }

        /// <summary>
        /// Any change to the DragRects collection, whether adding, removing, replacing or clearing,
        /// triggers a full reset rather than an update of the single item.
        /// </summary>
        private void HandleDragRectsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            ResetDragRects();
        }

        /// <summary>
        /// Takes the same release step as Dispose, without suppressing finalization.
        /// </summary>
        private void Destroy()
        {
            ReleaseNativeResources();
        }

        /// <summary>
        /// Explicit disposal and finalization both end up here, and both take the same single step:
        /// releasing native resources.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            ReleaseNativeResources();
        }

        /// <summary>
        /// Disposing explicitly and then suppressing finalization keeps the finalizer from running
        /// the release a second time for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs on the finalizer thread only if the object was collected without Dispose being
        /// called, and passes false to mark that path.
        /// </summary>
        ~RigWindow()
        {
            Dispose(false);
        }
        #endregion
    }
}
