/*
 * Joins a MachineID's MAC address, volume serial number and OS id with underscores, then
 * Base64-encodes the UTF-8 bytes as a device fingerprint.
 */
using Ixtelin.Emily.Common;
using System;
using System.Text;

namespace Ixtelin.License.Commons {
    internal static class MachineIDExtensions {
        public static string ToDeviceFingerprintBase64(this MachineID mID) {
            // A null part formats as empty, so that slot stays blank but its underscores remain,
            // e.g. "A__C".
            var deviceFingerprint = string.Format("{0}_{1}_{2}", mID.MacAddress, mID.VolumeSerialNumber, mID.SystemOSId);
            return Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(deviceFingerprint));
        }
    }
}
