using System;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Modularity;
using Xunit;

namespace MelraZo.Tests.Start
{
    /// <summary>
    /// The module list of MelraZo.exe.config (MelraZo App.config, copied next to the tests as
    /// Start/MelraZo.exe.config) read by the catalog the bootstrapper creates.
    /// </summary>
    public class ModuleCatalogTests
    {
        private static ModuleInfo[] LoadModules()
        {
            string configPath = Path.Combine(Path.GetDirectoryName(typeof(ModuleCatalogTests).Assembly.Location), "Start", "MelraZo.exe.config");
            var catalog = new ConfigurationModuleCatalog { Store = new ConfigurationStore(configPath) };
            catalog.Initialize();
            return catalog.Modules.ToArray();
        }

        /// <summary>
        /// The account module starts first and alone; every module type names the assembly of its
        /// file; the service modules load before the page modules that import their services.
        /// </summary>
        [Fact]
        public void ModuleList_StartsTheAccountModuleThenServicesThenPages()
        {
            var modules = LoadModules();

            Assert.Equal(10, modules.Length);
            Assert.Equal("AccountServiceModule", modules[0].ModuleName);
            Assert.Equal(InitializationMode.WhenAvailable, modules[0].InitializationMode);
            Assert.All(modules.Skip(1), m => Assert.Equal(InitializationMode.OnDemand, m.InitializationMode));
            foreach (var module in modules)
            {
                var parts = module.ModuleType.Split(',').Select(p => p.Trim()).ToArray();
                Assert.Equal(2, parts.Length);
                Assert.EndsWith("." + module.ModuleName, parts[0]);
                Assert.EndsWith("/" + parts[1] + ".dll", module.Ref);
            }

            var names = modules.Select(m => m.ModuleName).ToList();
            int lastService = names.FindLastIndex(n => n.EndsWith("ServiceModule"));
            int firstPage = names.FindIndex(n => !n.EndsWith("ServiceModule"));
            Assert.True(lastService < firstPage, string.Join(", ", names));
            Assert.Equal(new[] { "GamesModule", "DealsModule", "GamecasterModule", "BoosterModule", "DataTrackingModule" },
                names.Skip(firstPage));
        }
    }
}
