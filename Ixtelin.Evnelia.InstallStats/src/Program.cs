using Microsoft.Win32;
using Ixtelin.GoogleAnalytics.Core;
using MelraZo.GoogleAnalytics;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Ixtelin.Evnelia.InstallStats
{
    class Program
    {
        /// <summary>
        /// Baseline URL where the stats are to be sent.
        /// </summary>
        static readonly string StatsBaseURL = ConfigurationManager.AppSettings["StatsBaseURL"] ?? @"https://install-stats.example";

        /// <summary>
        ///  Main method for making the stats call
        /// </summary>
        /// <param name="args"> The command line args being passed while executing the tool </param>
        static void Main(string[] args)
        {
            // The handler must be attached before SendStatsCore is first called, because the
            // analytics types are resolved from embedded resources when that method is compiled.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            SendStatsCore();
        }

        static void SendStatsCore()
        {
            try
            {
                StringBuilder statsURL = new StringBuilder(@"/installstat?action={0}&oldversion={1}&version={2}&uuid={3}");
                string reportStatus = GetRegistryValue("ReportStatus");

                // Only "0" proceeds. A missing value reads as empty and so also returns, meaning
                // nothing is reported until the installer has written "0".
                if (reportStatus != "0")
                    return;

                // The flag is set to 1 before any request is sent, so a failed or interrupted send
                // is never retried on a later run; each action is reported at most once.
                WriteRegistryValue("ReportStatus", 1);

                string actionType = GetRegistryValue("ActionType").Trim().ToLower();
                if (actionType == "install")
                {
                    // GA hit for installation
                    string installationUUID = GetRegistryValue("UUID").ToLower();
                    string oldVersion = GetRegistryValue("OldVersion");
                    string version = GetRegistryValue("CurrentVersion");

                    string updatedURL = string.Format(statsURL.ToString(), actionType, oldVersion, version, installationUUID);
                    SendStatsRequest(updatedURL);

                    // The analytics tracker is initialised with the current version before any hit
                    // is sent; the second argument is passed through as 30.
                    CortexGAHitsTracker.Instance.Initialize(version, 30);
                    var gaResult = CortexGAHitsTracker.Instance.SendInstallHitAsync().Result;
                }
                else if (actionType == "upgrade")
                {
                    // GA hit for upgrade
                    string installationUUID = GetRegistryValue("UUID").ToLower();
                    string oldVersion = GetRegistryValue("OldVersion");
                    string version = GetRegistryValue("CurrentVersion");

                    string updatedURL = string.Format(statsURL.ToString(), actionType, oldVersion, version, installationUUID);
                    SendStatsRequest(updatedURL);

                    CortexGAHitsTracker.Instance.Initialize(version, 30);
                    var gaResult = CortexGAHitsTracker.Instance.SendUpgradeHitAsync(oldVersion).Result;
                }
                else if (actionType == "uninstall")
                {
                    // GA hit for uninstall
                    string installationUUID = GetRegistryValue("UUID").ToLower();
                    string oldVersion = GetRegistryValue("OldVersion");
                    string version = GetRegistryValue("CurrentVersion");

                    string updatedURL = string.Format(statsURL.ToString(), actionType, oldVersion, version, installationUUID);
                    SendStatsRequest(updatedURL);

                    CortexGAHitsTracker.Instance.Initialize(version, 30);
                    var gaResult = CortexGAHitsTracker.Instance.SendUninstallHitAsync().Result;

                    // Self-deletion runs last, after both reports have completed.
                    DeleteItselfByCMD();
                }
            }
            catch (Exception ex)
            {
                // All errors, including registry and analytics failures, are only written to debug
                // output, so the process always exits quietly.
                Debug.WriteLine(ex);
            }
        }

        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var assemblyName = new AssemblyName(args.Name);
            var resourceName = assemblyName.Name + ".dll";

            var resources = typeof(Program).Assembly.GetManifestResourceNames();

            // Matching by name suffix picks the first resource ending in "<name>.dll"; if none
            // matches, resource is null and the stream call below fails.
            var resource = Array.Find(resources, element => element.EndsWith(resourceName));

            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            {
                // Allocate memory to the dll
                var resourceDataBuffer = new Byte[stream.Length];
                // read the dll contents
                stream.Read(resourceDataBuffer, 0, resourceDataBuffer.Length);
                return Assembly.Load(resourceDataBuffer);
            }
        }

        /// <summary>
        ///  Method to get the registry value using the specified key
        /// </summary>
        /// <param name="keyName"> The name of the key for which the value is be fetched </param>
        public static string GetRegistryValue(string keyName)
        {
            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);

            // The subkey is opened writable and must already exist; if it is missing, sk1 is null
            // and this throws, which the caller's catch absorbs.
            RegistryKey sk1 = key.OpenSubKey(@"SOFTWARE\Ixtelin\MelraZo", true);

            var strValue = sk1.GetValue(keyName);
            if (strValue == null)
                return string.Empty;
            else
                return sk1.GetValue(keyName).ToString();
        }

        /// <summary>
        ///  Method to set/update registry value using the specified key name and value
        /// </summary>
        /// <param name="keyName"> The name of the key to be updated </param>
        /// <param name="value"> The value to be set/updated </param>
        static void WriteRegistryValue(string keyName, object value)
        {
            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);

            RegistryKey sk1 = key.OpenSubKey(@"SOFTWARE\Ixtelin\MelraZo", true);

            sk1.SetValue(keyName, value);
        }

        /// <summary>
        ///  Method to make a GET request with the help of the specified URL
        /// </summary>
        /// <param name="uriForHash"> The GET request URL </param>
        static void SendStatsRequest(string uriForHash)
        {
            try
            {
                var statsURL = string.Format(@"{0}{1}", StatsBaseURL, uriForHash);

                using (var httpClient = new HttpClient())
                {
                    string key = "HMAC_KEY_PLACEHOLDER";

                    using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
                    {
                        // The signature covers only the path and query, not the base URL, so the
                        // server must hash the same relative string, e.g.
                        // "/installstat?action=install&oldversion=&version=2.0&uuid=abc".
                        var hashValue = hmac.ComputeHash(Encoding.UTF8.GetBytes(uriForHash));
                        var sb = new StringBuilder();

                        for (int i = 0; i < hashValue.Length; ++i)
                        {
                            // Lowercase two-digit hex per byte gives 64 characters for the 32-byte
                            // SHA-256 result.
                            sb.Append(hashValue[i].ToString("x2"));
                        }

                        // The hex digest is used as the whole Authorization header value, with no
                        // scheme prefix.
                        httpClient.DefaultRequestHeaders.Authorization = AuthenticationHeaderValue.Parse(sb.ToString());
                        // Blocking on Result keeps the process alive until the server responds;
                        // any failure is swallowed by the empty catch so analytics still runs.
                        var result = httpClient.GetStringAsync(statsURL).Result;
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        ///  Method to delete the current execution tool using windows command prompt 
        /// </summary>
        static void DeleteItselfByCMD()
        {
            // The ping with two echoes acts as a roughly one-second delay so this process can exit
            // and release the file lock before Del runs. The path uses the current directory, not
            // the executable's location, so the tool must be started from its own folder.
            ProcessStartInfo Info = new ProcessStartInfo("cmd.exe", "/C ping " + (ConfigurationManager.AppSettings["DelayPingAddress"] ?? "1.1.1.1") + " -n 2 -w 1000 > Nul & Del \"" + Path.Combine(Environment.CurrentDirectory, "CortexInstallStats.exe") + "\"");
            Info.UseShellExecute = false;
            Info.WindowStyle = ProcessWindowStyle.Hidden;
            Info.CreateNoWindow = true;
            Process.Start(Info);
        }
    }
}
