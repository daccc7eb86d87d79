using System;
using System.IO;
using Ixtelin.Language;
using Ixtelin.Toolkit.Language;
using MelraZo.Services.Gamecaster;

namespace MelraZo.Tests.Gamecaster
{
    /// <summary>
    /// Logger, event aggregator and language (MelraZo's en.xml, embedded in MelraZo.Toolkit) that the gamecaster service needs, and a
    /// module over MelraZo.Services.Gamecaster's own config manager.
    /// </summary>
    internal static class GamecasterTestEnvironment
    {
        private static readonly object _lock = new object();

        public static void EnsureInitialized()
        {
            lock (_lock)
            {
                Start.StartTestLogger.EnsureInitialized();
                Start.TestEventAggregator.EnsureInitialized();
                // A language resource set by another test is kept.
                if (!LanguageService.IsInitialized)
                {
                    // MelraZo.Toolkit embeds MelraZo's en.xml, as the bootstrapper's fallback reads it.
                    typeof(MelraZo.Toolkit.Converters.HotKeyConverter).Assembly.GetName();
                    LanguageService.Initialize("/MelraZo.Toolkit;component/Languages", LanguageLocateModes.Embedded);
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
