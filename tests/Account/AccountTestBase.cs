using System;
using System.IO;
using Ixtelin.Common.Storage;

namespace MelraZo.Tests.Account
{
    /// <summary>
    /// What the program sets up before the account services run: logging, the event aggregator
    /// and a storage folder of its own for each test. On Mono the event log (the "trusted time"
    /// of the licence check) is a local file log under a temp folder.
    /// </summary>
    public abstract class AccountTestBase : IDisposable
    {
        private static readonly string EventLogRoot = Path.Combine(Path.GetTempPath(), "MelraZoTest_EventLog_" + Guid.NewGuid().ToString("N"));

        static AccountTestBase()
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogRoot);
            }
        }

        protected AccountTestBase()
        {
            Start.StartTestLogger.EnsureInitialized();
            Start.TestEventAggregator.EnsureInitialized();
            StorageService.SetAppName("Ixtelin", "MelraZoTest_" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            foreach (var folder in new[] { StorageFolders.ApplicationData, StorageFolders.Roaming })
            {
                try
                {
                    Directory.Delete(StorageService.GetFolderPath(folder), true);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
