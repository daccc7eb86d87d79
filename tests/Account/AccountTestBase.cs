using System;
using System.IO;
using System.Reflection;
using Ixtelin.Common.Storage;
using MelraZo.Common.Events;
using Microsoft.Practices.Prism.PubSubEvents;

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
            // Modules of other tests stay subscribed to the aggregator set first; it is kept.
            if (typeof(EventService).GetField("_eventAggregator", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null)
            {
                EventService.Initialize(new EventAggregator());
            }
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
