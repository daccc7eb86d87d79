using System;
using System.IO;
using System.Reflection;
using Ixtelin.Language;
using Ixtelin.Toolkit.Language;
using MelraZo.Common.Events;
using MelraZo.Services.Gamecaster;
using Microsoft.Practices.Prism.PubSubEvents;

namespace MelraZo.Tests.Gamecaster
{
    /// <summary>
    /// Logger, event aggregator and language (026's en.xml) that the gamecaster service needs, and a
    /// module over 003's own config manager.
    /// </summary>
    internal static class GamecasterTestEnvironment
    {
        private static readonly object _lock = new object();

        public static void EnsureInitialized()
        {
            lock (_lock)
            {
                Start.StartTestLogger.EnsureInitialized();
                // An aggregator or language resource set by another test is kept.
                if (typeof(EventService).GetField("_eventAggregator", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) == null)
                {
                    EventService.Initialize(new EventAggregator());
                }
                if (!LanguageService.IsInitialized)
                {
                    var dir = Path.Combine(Path.GetDirectoryName(typeof(GamecasterTestEnvironment).Assembly.Location), "Start", "Languages");
                    LanguageService.Initialize(dir, LanguageLocateModes.File);
                    LanguageService.SetLanguageTag("en");
                }
            }
        }

        /// <summary>
        /// The module as MEF builds it, with no account, activation or component service behind it.
        /// </summary>
        public static GamecasterServiceModule CreateModule()
        {
            EnsureInitialized();
            return new GamecasterServiceModule(null, null, null, new ConfigManagerForSDK());
        }

        public static string CreateTempDirectory()
        {
            var dir = Path.Combine(Path.GetTempPath(), "MelraZoTest_Gamecaster_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
