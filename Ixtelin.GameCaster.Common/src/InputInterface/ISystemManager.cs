/*
 * Exposes DeviceEvent and default-speaker-change events, plus an Initlize method that takes an
 * IntPtr.
 */
using System;

namespace Ixtelin.GameCaster.Common.InputInterface
{
    public interface ISystemManager
    {
        event EventHandler<DeviceEvent> DeviceEventChanged;
        event EventHandler DefaultSpeakerDeviceChanged;
        void Initlize(IntPtr intPtr);
    }
}
