// Stands in for the type-library import of the Windows Core Audio device API (MMDeviceAPI:
// MMDeviceEnumerator coclass, IMMNotificationClient, EDataFlow, ERole, PROPERTYKEY). Plain stand-in
// of a device: with no audio endpoints here no endpoint ever changes, so the enumerator calls no
// client it is given.
using System.Runtime.InteropServices;

namespace MMDeviceAPILib
{
    public enum EDataFlow
    {
    }

    public enum ERole
    {
    }

    public struct _tagpropertykey
    {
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
