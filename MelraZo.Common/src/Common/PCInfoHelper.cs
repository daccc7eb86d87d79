/*
 * Gathers details of the local machine: processor, graphics adapters, user, model, operating
 * system, memory, screen size, network address, disk space and system volume serial number. It
 * reads them from WMI queries, the registry, Environment, WinForms screen data and one kernel32
 * call. Each public getter caches its answer in a private static field and queries again only
 * while that field still holds its empty or zero starting value, so an empty result is looked up
 * again on the next call. Many getters swallow errors and fall back to that empty value, but
 * several have no catch block and let exceptions reach the caller. GetTotalSpace also fills the
 * free-space cache that GetFreeSpace returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Management;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace MelraZo.Common.Common
{
    public static class PCInfoHelper
    {
        /// <summary>
        /// Every cache field below starts at string.Empty or 0, and the getters treat that value as
        /// "not yet computed", so a real result that is empty or zero is never cached.
        /// </summary>
        private static string CPUInfo = string.Empty;
        private static string GPUInfo = string.Empty;
        private static int GPUCount = 0;
        private static string PCUserName = string.Empty;
        private static string PCModelInfo = string.Empty;

        private static string DriverVersion = string.Empty;
        private static string MemoryInfo = string.Empty;
        private static long MemorySize = 0;
        private static string MonitorResolution = string.Empty;
        private static string OsInfo = string.Empty;
        private static string OsName = string.Empty;
        private static string OsVersion = string.Empty;
        private static string OsID = string.Empty;
        private static string MacAddress = string.Empty;
        private static long FreeSpace = 0;    // bytes
        private static long TotalSpace = 0;    // bytes
        private static string VolumeSerialNumber = string.Empty;

        #region system info

        /// <summary>
        /// Win32 volume query used only by GetVolumeSerialNumber; its return value is ignored and
        /// only the serial number out-parameter is kept.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern long GetVolumeInformation(string PathName, StringBuilder VolumeNameBuffer, UInt32 VolumeNameSize, ref UInt32 VolumeSerialNumber, ref UInt32 MaximumComponentLength, ref UInt32 FileSystemFlags, StringBuilder FileSystemNameBuffer, UInt32 FileSystemNameSize);

        /// <summary>
        /// Runs "SELECT * FROM path" against the default WMI namespace and returns the named
        /// property of the first instance as text. Any exception during the query or read is
        /// swallowed and the result is an empty string, which callers treat as "unknown".
        /// </summary>
        private static string GetSystemInfo(string path, string key)
        {
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(string.Format("SELECT * FROM {0} ", path));
                // Returns on the first instance, so with several instances (for example several
                // video controllers) only the first one's value is reported.
                foreach (ManagementObject mo in searcher.Get())
                {
                    string result = mo.GetPropertyValue(key).ToString();
                    if (result != null)
                    {
                        return result;
                    }

                }
            }
            catch
            {
            }

            return string.Empty;
        }

        //cpu info
        public static string GetCPUInfo()
        {
            if (string.IsNullOrEmpty(CPUInfo))
            {
                // Only the first processor's Name is kept, even on machines that report several
                // Win32_Processor instances.
                CPUInfo = PCInfoHelper.GetSystemInfo("Win32_Processor", "Name");
            }

            return CPUInfo;
        }

        //gpu info
        public static string GetGPUInfo()
        {
            // Picks one adapter caption to represent the machine, collecting every
            // Win32_VideoController caption first.
            if (string.IsNullOrEmpty(GPUInfo))
            {
                List<string> gpu = new List<string>();
                // A failure part-way keeps the captions already collected and continues with them.
                try
                {
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
                    foreach (ManagementObject mo in searcher.Get())
                    {
                        string result = mo.GetPropertyValue("Caption").ToString();
                        if (result != null)
                        {
                            gpu.Add(result);
                        }

                    }
                }
                catch
                {
                }

                if (gpu.Count > 0)
                {
                    if (gpu.Count == 1)
                    {
                        GPUInfo = gpu[0];
                    }
                    else
                    {
                        // Four slots ranked by preference: NVIDIA, then ATI, then AMD, then
                        // anything else. Each slot keeps only the first matching caption, and the
                        // matching is case-insensitive via ToLower.
                        string[] gpuInfo = new string[4];
                        foreach (var item in gpu)
                        {
                            if (item.ToLower().Contains("nvidia"))
                            {
                                if (string.IsNullOrEmpty(gpuInfo[0]))
                                {
                                    gpuInfo[0] = item;
                                }
                            }
                            else if (item.ToLower().Contains("ati"))
                            {
                                if (string.IsNullOrEmpty(gpuInfo[1]))
                                {
                                    gpuInfo[1] = item;
                                }
                            }
                            else if (item.ToLower().Contains("amd"))
                            {
                                if (string.IsNullOrEmpty(gpuInfo[2]))
                                {
                                    gpuInfo[2] = item;
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(gpuInfo[3]))
                                {
                                    gpuInfo[3] = item;
                                }
                            }
                        }

                        // Takes the first filled slot. For example, with "Intel UHD Graphics 630"
                        // and "NVIDIA GeForce GTX 1060", Intel goes to slot 3 and NVIDIA to slot
                        // 0, so NVIDIA is returned.
                        for (int i = 0; i < gpuInfo.Length; ++i)
                        {
                            if (string.IsNullOrEmpty(gpuInfo[i]) == false)
                            {
                                GPUInfo = gpuInfo[i];
                                break;
                            }
                        }
                    }
                }
            }

            return GPUInfo;
        }

        // gpu count
        public static int GetGPUCount()
        {
            // Counts every video controller instance in root\CIMV2 with no filtering. A count of 0
            // is not cached, and query exceptions are not caught here.
            if (GPUCount <= 0)
            {
                ManagementObjectSearcher searchProcedure = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_VideoController");
                GPUCount = searchProcedure.Get().Count;
            }

            return GPUCount;
        }

        //Computer User Name
        public static string GetPCUserName()
        {
            if (string.IsNullOrEmpty(PCUserName))
            {
                PCUserName = PCInfoHelper.GetSystemInfo("Win32_ComputerSystem", "UserName");
                if (PCUserName.Contains("\\"))
                {
                    string[] tstr = PCUserName.Split(new char[] { '\\' });
                    if (tstr.Count() > 1)
                    {
                        PCUserName = tstr[tstr.Count() - 1];
                    }
                }
            }
            return PCUserName;
        }

        //Computer Model Info
        public static string GetPCModelInfo()
        {
            if (string.IsNullOrEmpty(PCModelInfo))
            {
                try
                {
                    // Builds "Manufacturer Model" from Win32_ComputerSystem. When the manufacturer
                    // is empty, the bare model is returned directly and not stored, so the query
                    // runs again on the next call.
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystem");

                    foreach (ManagementObject mo in searcher.Get())
                    {
                        string result = mo.GetPropertyValue("Model").ToString();
                        string mator = mo.GetPropertyValue("Manufacturer").ToString();

                        if (!string.IsNullOrEmpty(result))
                        {
                            if (!string.IsNullOrEmpty(mator))
                            {
                                // Keeps looping, so if several instances exist, the last one with
                                // a model wins.
                                PCModelInfo = string.Format("{0} {1}", mator, result);
                            }
                            else
                            {
                                return result;
                            }
                        }

                    }
                }
                catch
                {
                }
            }

            return PCModelInfo;
        }

        //driver info
        public static string GetDriverVersion()
        {
            if (string.IsNullOrEmpty(DriverVersion))
            {
                // Reports the driver version of the first video controller only, which may differ
                // from the adapter GetGPUInfo prefers.
                DriverVersion = GetSystemInfo("Win32_VideoController", "DriverVersion");
            }

            return DriverVersion;
        }

        //os info
        public static string GetOSInfo()
        {
            if (string.IsNullOrEmpty(OsInfo))
            {
                try
                {
                    // Produces "Caption (OSArchitecture)". As in GetPCModelInfo, an empty
                    // architecture returns the bare caption without caching it.
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem");

                    foreach (ManagementObject mo in searcher.Get())
                    {
                        string result = mo.GetPropertyValue("Caption").ToString();
                        string archi = mo.GetPropertyValue("OSArchitecture").ToString();

                        if (!string.IsNullOrEmpty(result))
                        {
                            if (!string.IsNullOrEmpty(archi))
                            {
                                OsInfo = string.Format("{0} ({1})", result, archi);
                            }
                            else
                            {
                                return result;
                            }
                        }

                    }
                }
                catch
                {
                }
            }

            return OsInfo;
        }

        //memory info
        public static string GetMemoryInfo()
        {
            if (string.IsNullOrEmpty(MemoryInfo))
            {
                // TotalPhysicalMemory is in bytes and is divided by 1024³ and rounded to whole
                // gigabytes. For example, 17,079,869,440 bytes is about 15.9, which gives "16 GB".
                // If parsing fails, the empty cache stays empty.
                string mem = GetSystemInfo("Win32_ComputerSystem", "TotalPhysicalMemory");
                long res;
                if (mem != null && long.TryParse(mem, out res))
                {
                    MemoryInfo = Math.Round((res / 1024.0 / 1024.0 / 1024.0)).ToString("f0") + " GB";
                }
            }

            return MemoryInfo;
        }

        //memory info
        public static long GetMemorySize()
        {
            if (MemorySize <= 0)
            {
                string mem = GetSystemInfo("Win32_ComputerSystem", "TotalPhysicalMemory");
                long res;
                // Same WMI value as GetMemoryInfo but kept as raw bytes.
                if (mem != null && long.TryParse(mem, out res))
                {
                    MemorySize = res;
                }
            }

            return MemorySize;
        }

        //图像分辨率
        public static string GetMonitorResolution()
        {
            if (string.IsNullOrEmpty(MonitorResolution))
            {
                try
                {
                    // VirtualScreen spans all attached monitors, so two 1920×1080 screens side by
                    // side report "3840×1080" rather than one monitor's size.
                    Rectangle rect = SystemInformation.VirtualScreen;
                    int height = rect.Height;
                    int width = rect.Width;

                    MonitorResolution = string.Format("{0}×{1}", width, height);
                }
                catch
                {
                }
            }

            return MonitorResolution;
        }

        //系统名称
        public static string GetOsName()
        {
            if (string.IsNullOrEmpty(OsName))
            {
                // Appends " 64Bit" or " 32Bit" to the registry ProductName based on the operating
                // system's bitness, not the current process's bitness. Registry or value errors
                // are not caught.
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"))
                {
                    string productName = rk.GetValue("ProductName").ToString();
                    if (Environment.Is64BitOperatingSystem)
                    {
                        productName += " 64Bit";
                    }
                    else
                    {
                        productName += " 32Bit";
                    }

                    OsName = productName;
                }
            }

            return OsName;
        }

        //系统版本
        public static string GetOsVersion()
        {
            if (string.IsNullOrEmpty(OsVersion))
            {
                // VersionString is the runtime's own formatted description of the OS version.
                OsVersion = Environment.OSVersion.VersionString;
            }

            return OsVersion;
        }

        //OS ID
        public static string GetOsID()
        {
            if (string.IsNullOrEmpty(OsID))
            {
                // On a 64-bit OS, this opens the 64-bit registry view explicitly, so a 32-bit
                // process reads the same MachineGuid as a 64-bit one instead of the redirected
                // 32-bit view.
                RegistryView registryView = RegistryView.Default;
                if (Environment.Is64BitOperatingSystem)
                {
                    registryView = RegistryView.Registry64;
                }

                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                {
                    using (RegistryKey key = hklm.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography"))
                    {
                        if (key != null)
                        {
                            // If the key or value is missing, OsID stays empty or null, and the
                            // lookup repeats on the next call.
                            OsID = (string)key.GetValue("MachineGuid");
                        }
                    }
                }
            }

            return OsID;
        }

        /// <summary>
        /// Returns the MAC address of the first adapter whose configuration has IPEnabled set. It
        /// returns an empty string when none qualify, and WMI errors are not caught.
        /// </summary>
        public static string GetMacAddress()
        {
            if (String.IsNullOrEmpty(MacAddress))
            {
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                string mac = string.Empty;
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    if ((Boolean)mo["IPEnabled"])
                    {
                        mac = mo["MacAddress"].ToString();
                        break;
                    }
                }

                MacAddress = mac;
            }

            return MacAddress;
        }

        /// <summary>
        /// Sums size and free space over all logical disks whose WMI DriveType equals
        /// DriveType.Fixed. It stores both totals together, so GetFreeSpace depends on this method.
        /// </summary>
        public static long GetTotalSpace()
        {
            if (TotalSpace <= 0)
            {
                long totalSpace = 0;
                long freeSpace = 0;
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from win32_logicaldisk");
                ManagementObjectCollection csCollection = searcher.Get();
                if (csCollection != null && csCollection.Count > 0)
                {
                    foreach (ManagementObject mo in csCollection)
                    {
                        // WMI's DriveType code and System.IO.DriveType.Fixed share the same
                        // numeric value, which is why the enum can be compared directly.
                        if (Convert.ToInt32(mo["DriveType"]) == Convert.ToInt32(DriveType.Fixed))
                        {
                            freeSpace += Convert.ToInt64(mo["FreeSpace"]);
                            totalSpace += Convert.ToInt64(mo["Size"]);
                        }
                    }
                }

                TotalSpace = totalSpace;
                FreeSpace = freeSpace;
            }

            return TotalSpace;
        }

        /// <summary>
        /// Free space is only filled as a side effect of GetTotalSpace. Once TotalSpace is cached,
        /// this call does not refresh the free space.
        /// </summary>
        public static long GetFreeSpace()
        {
            if (FreeSpace <= 0)
            {
                GetTotalSpace();
            }

            return FreeSpace;
        }

        public static string GetVolumeSerialNumber()
        {
            if (String.IsNullOrEmpty(VolumeSerialNumber))
            {
                // Takes the first character of the system folder path as the drive letter, so
                // "C:\Windows\system32" gives "C" and the query targets "C:\".
                string volumn = Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 1);
                UInt32 serNum = 0;
                UInt32 maxCompLen = 0;
                StringBuilder volLabel = new StringBuilder(256); // Label
                UInt32 volFlags = 0;
                StringBuilder fileSysName = new StringBuilder(256); // File System Name
                GetVolumeInformation((volumn + ":\\"), volLabel, (UInt32)volLabel.Capacity, ref serNum, ref maxCompLen, ref volFlags, fileSysName, (UInt32)fileSysName.Capacity);
                // The 32-bit serial is rendered as a plain decimal string, not in the usual hex
                // XXXX-XXXX form.
                VolumeSerialNumber = System.Convert.ToString(serNum);
            }

            return VolumeSerialNumber;
        }

        /// <summary>
        /// Reads the executable path stored under the current user's key, turns forward slashes
        /// into backslashes and reports whether that file exists. It returns false when the key is
        /// absent or any exception occurs.
        /// </summary>
        public static Boolean SteamInstalled()
        {
            try
            {
                RegistryKey key = Registry.CurrentUser;
                key = key.OpenSubKey("Software\\Valve\\Steam");

                if (key != null)
                {
                    string filePath = key.GetValue("SteamExe").ToString().Replace("/", "\\");
                    return(File.Exists(filePath));
                }
            }
            catch
            {
                return false;
            }        

            return false;
        }

        #endregion
    }
}
