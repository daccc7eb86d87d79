/*
 * Turns two kinds of device notifications into .NET events: WM_DEVICECHANGE messages reaching a
 * hook on a given window, and default audio endpoint changes reported by the Core Audio
 * enumerator. The constructor registers this object as the endpoint callback and the finalizer
 * unregisters it. Window messages are only seen after Initlize is called with the handle of a
 * window that has an HwndSource.
 */
using Ixtelin.GameCaster.Common.InputInterface;
using MMDeviceAPILib;
using System;
using System.Runtime.InteropServices;

namespace Ixtelin.GameCaster.GamecasterViewer
{
    public class SystemManager : ISystemManager, IMMNotificationClient
    {
        public event EventHandler<DeviceEvent> DeviceEventChanged;

        public event EventHandler DefaultSpeakerDeviceChanged;

        const int WM_DEVICECHANGE = 0x219;
        MMDeviceEnumeratorClass mMDeviceEnumeratorClass;
        ~SystemManager()
        {
            mMDeviceEnumeratorClass.UnregisterEndpointNotificationCallback(this);
        }
        public SystemManager()
        {
            mMDeviceEnumeratorClass = new MMDeviceEnumeratorClass();
            mMDeviceEnumeratorClass.RegisterEndpointNotificationCallback(this);
        }
        void RaiseDeviceEventChanged(DeviceEvent deviceEvent)
        {
            DeviceEventChanged?.Invoke(this, deviceEvent);
        }

        void RaiseDefaultSpeakerDeviceChanged()
        {
            DefaultSpeakerDeviceChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// The handle must belong to a window with an HwndSource, because FromHwnd returns null for
        /// any other handle.
        /// </summary>
        public void Initlize(IntPtr intPtr)
        {
            System.Windows.Interop.HwndSource.FromHwnd(intPtr).AddHook(WindowProc);
        }

        protected virtual IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                // For this message, wParam holds the kind of device event, so its value is cast
                // straight into DeviceEvent.
                DeviceEvent deviceEvent = (DeviceEvent)wParam.ToInt32();
                RaiseDeviceEventChanged(deviceEvent);
            }
            // Returning zero and leaving handled false lets the window and any other hooks still
            // process the message.
            return IntPtr.Zero;
        }

        public void OnDeviceStateChanged([In][MarshalAs(UnmanagedType.LPWStr)] string pwstrDeviceId, [In] uint dwNewState)
        {
        }

        public void OnDeviceAdded([In][MarshalAs(UnmanagedType.LPWStr)] string pwstrDeviceId)
        {
        }

        public void OnDeviceRemoved([In][MarshalAs(UnmanagedType.LPWStr)] string pwstrDeviceId)
        {
        }

        public void OnDefaultDeviceChanged([In] EDataFlow flow, [In] ERole role, [In][MarshalAs(UnmanagedType.LPWStr)] string pwstrDefaultDeviceId)
        {
            // Flow and role are ignored, so a change of the capture default or of any single role
            // also raises the event, on the thread that Core Audio uses for the call.
            RaiseDefaultSpeakerDeviceChanged();
        }

        public void OnPropertyValueChanged([In][MarshalAs(UnmanagedType.LPWStr)] string pwstrDeviceId, [In] _tagpropertykey key)
        {
        }
    }

}
