// Stand-in for Ixtelin.Emily.Common.MachineID of the maker's Ixtelin.Emily.Common library:
// the facts that identify this machine, read when the object is made.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace Ixtelin.Emily.Common
{
    public class MachineID
    {
        public MachineID()
        {
            MacAddress = ReadMacAddress();
            VolumeSerialNumber = ReadVolumeSerialNumber();
            SystemOSId = ReadSystemOSId();
        }

        /// <summary>
        /// The MAC address of the first network adapter that is up, not loopback; empty when none.
        /// </summary>
        public string MacAddress { get; private set; }

        /// <summary>
        /// The serial number of the system volume, in decimal; "0" when it can not be read.
        /// </summary>
        public string VolumeSerialNumber { get; private set; }

        /// <summary>
        /// The Windows MachineGuid; empty when it can not be read.
        /// </summary>
        public string SystemOSId { get; private set; }

        private static string ReadMacAddress()
        {
            try
            {
                var nic = NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(p => p.OperationalStatus == OperationalStatus.Up
                        && p.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string ReadVolumeSerialNumber()
        {
            try
            {
                string volume = Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 1) + ":\\";
                uint serialNumber = 0, maxComponentLength = 0, flags = 0;
                GetVolumeInformation(volume, new StringBuilder(256), 256, ref serialNumber, ref maxComponentLength, ref flags, new StringBuilder(256), 256);
                return serialNumber.ToString();
            }
            catch (Exception)
            {
                return "0";
            }
        }

        private static string ReadSystemOSId()
        {
            try
            {
                var view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default;
                using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (var key = hklm.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography"))
                {
                    return key == null ? string.Empty : (key.GetValue("MachineGuid") as string ?? string.Empty);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetVolumeInformation(string rootPathName, StringBuilder volumeNameBuffer, uint volumeNameSize,
            ref uint volumeSerialNumber, ref uint maximumComponentLength, ref uint fileSystemFlags,
            StringBuilder fileSystemNameBuffer, uint fileSystemNameSize);
    }
}
