// Stands in for the type-library import of the Windows Core Audio device API (MMDeviceAPI:
// MMDeviceEnumerator coclass, IMMNotificationClient, EDataFlow, ERole, PROPERTYKEY). Plain stand-in
// of a device: with no audio endpoints here no endpoint ever changes, so the enumerator calls no
// client it is given.
using System;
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
        public void RegisterEndpointNotificationCallback(IMMNotificationClient pClient)
        {
        }

        public void UnregisterEndpointNotificationCallback(IMMNotificationClient pClient)
        {
        }
    }
}
