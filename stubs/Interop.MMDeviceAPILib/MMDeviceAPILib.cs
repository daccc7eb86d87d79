// Stands in for the type-library import of the Windows Core Audio device API (MMDeviceAPI:
// MMDeviceEnumerator coclass, IMMNotificationClient, EDataFlow, ERole, PROPERTYKEY). Plain stand-in
// of a device: the enumerator keeps the registered clients, and with no audio endpoints here no
// endpoint ever changes, so no client is ever called.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MMDeviceAPILib
{
    public enum EDataFlow
    {
        eRender = 0,
        eCapture = 1,
        eAll = 2,
        EDataFlow_enum_count = 3,
    }

    public enum ERole
    {
        eConsole = 0,
        eMultimedia = 1,
        eCommunications = 2,
        ERole_enum_count = 3,
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct _tagpropertykey
    {
        public Guid fmtid;
        public uint pid;
    }

    public interface IMMNotificationClient
    {
        void OnDeviceStateChanged([In][MarshalAs(UnmanagedType.LPWStr)] string pwstrDeviceId, [In] uint dwNewState);

        void OnDeviceAdded([In][MarshalAs(UnmanagedType.LPWStr)] string pwstrDeviceId);

        void OnDeviceRemoved([In][MarshalAs(UnmanagedType.LPWStr)] string pwstrDeviceId);

        void OnDefaultDeviceChanged([In] EDataFlow flow, [In] ERole role, [In][MarshalAs(UnmanagedType.LPWStr)] string pwstrDefaultDeviceId);

        void OnPropertyValueChanged([In][MarshalAs(UnmanagedType.LPWStr)] string pwstrDeviceId, [In] _tagpropertykey key);
    }

    public class MMDeviceEnumeratorClass
    {
        private readonly List<IMMNotificationClient> clients = new List<IMMNotificationClient>();

        public void RegisterEndpointNotificationCallback(IMMNotificationClient pClient)
        {
            lock (clients)
            {
                if (pClient != null && !clients.Contains(pClient))
                {
                    clients.Add(pClient);
                }
            }
        }

        public void UnregisterEndpointNotificationCallback(IMMNotificationClient pClient)
        {
            lock (clients)
            {
                clients.Remove(pClient);
            }
        }
    }
}
