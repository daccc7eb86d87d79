/*
 * Counts installed applications by adding up the subkeys of the Windows Uninstall registry key for
 * the current user and for the machine, and holds static values shared across the games module. In
 * each hive the parent key is checked for an Uninstall subkey before that key is opened.
 */
namespace MelraZo.Modules.Games
{
    using System.Collections.Generic;
    using System.Linq;
    using ViewModels;
    using Microsoft.Win32;

    public static class UtilityHelper
    {
        public static List<GameItem> CachedUninstalledGames { get; set; }

        public static string currentUsername;

        /// <summary>
        /// Example: 12 entries under the user's Uninstall key and 80 under the machine's give 92. A
        /// hive whose key is not found adds nothing.
        /// </summary>
        public static int GetInstalledApplicationCount()
        {
            var count = 0;

            //local user
            using (var currentUser = Registry.CurrentUser)
            {
                //微软用户bug,一用户已经登陆，其他用户一次登录快速点击时RegistryKey为null的问题
                var softwareKey = "Software\\Microsoft\\Windows\\CurrentVersion\\";
                if (CheckRegistryKeyExist(currentUser.OpenSubKey(softwareKey), "Uninstall"))
                {
                    var uninstallKey = currentUser.OpenSubKey($@"{softwareKey}Uninstall");
                    if (uninstallKey != null)
                    {
                        count += uninstallKey.SubKeyCount;
                    }
                }
            }

            //local machine
            using (var localMachine = Registry.LocalMachine)
            {
                var is64Bit = System.Environment.Is64BitOperatingSystem;
                var softwareKey = $@"Software\Microsoft\Windows\CurrentVersion\";
                // On a 64-bit system the machine count reads only the Wow6432Node branch instead
                // of the native one.
                if (is64Bit)
                {
                    //set software Key MicroSoft\Win64 or Wow6432Node\MicroSoft
                    softwareKey = $@"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\";
                }

                //微软用户bug,一用户已经登陆，其他用户一次登录快速点击时RegistryKey为null的问题
                if (CheckRegistryKeyExist(localMachine.OpenSubKey(softwareKey), "Uninstall"))
                {
                    var key = localMachine.OpenSubKey(softwareKey + "Uninstall");
                    if (key != null)
                    {
                        count += key.SubKeyCount;
                    }
                }

                return count;
            }
        }

        private static bool CheckRegistryKeyExist(RegistryKey parentKey, string subKeyName)
        {
            // A null parent, as when OpenSubKey finds nothing, returns false; the name match is
            // exact and case-sensitive.
            if (parentKey == null)
            {
                return false;
            }

            return parentKey.GetSubKeyNames().Any(k => k == subKeyName);
        }
    }
}
