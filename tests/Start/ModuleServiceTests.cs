/*
 * Drives the process-wide ModuleService.Default with fakes: a Prism ModuleCatalog of named
 * entries, a module manager that only records the names it is asked to load, and a service locator
 * that hands out fake module instances when asked for every IModule. Each fake writes
 * "step:TypeName" to a shared log, so the tests can count the calls each lifecycle step made and
 * check their order. Default is shared by both tests, so each one calls Initialize on it again
 * with its own catalog, manager and locator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MelraZo.Common.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.ServiceLocation;
using Xunit;

namespace MelraZo.Tests.Start
{
    /// <summary>
    /// MelraZo ModuleService, the module orchestration the start and shutdown run through. It is a
    /// single instance for the process, so the whole life of the modules is one test.
    /// </summary>
    public class ModuleServiceTests
    {
        [Fact]
        public async Task ModulesLoadAfterLogin_InitializeTogether_AndTheAccountServiceModuleIsReleasedLast()
        {
            StartTestLogger.EnsureInitialized();
            var log = new List<string>();
            var catalog = new ModuleCatalog();
            // Catalog entries give only names and assembly-qualified types; the module objects
            // themselves come from the locator.
            catalog.AddModule(new ModuleInfo("AccountServiceModule", typeof(AccountServiceModuleFake).AssemblyQualifiedName));
            catalog.AddModule(new ModuleInfo("GamesModule", typeof(GamesModuleFake).AssemblyQualifiedName));
            catalog.AddModule(new ModuleInfo("FailingModule", typeof(FailingModuleFake).AssemblyQualifiedName));
            var manager = new ModuleManagerFake();
            var modules = new ModuleFake[] { new AccountServiceModuleFake(log), new GamesModuleFake(log), new FailingModuleFake(log) };
            var service = MelraZo.ModuleService.Default;
            service.Initialize(manager, catalog, new ModuleLocator(modules));

            // The steps run in the order start and shutdown use: before login, load, initialize,
            // then release.
            service.InitializeModulesBeforeLogin();
            service.LoadModules();
            await service.InitializeModulesAsync();
            await service.ReleaseModulesAsync();

            // Only the entries after AccountServiceModule are loaded through the manager, in
            // catalog order.
            Assert.Equal(new[] { "GamesModule", "FailingModule" }, manager.Loaded);
            Assert.True(service.IsInitialized);
            Assert.True(service.IsReleased);
            // All three modules ran before-login and initialize, and awaiting
            // InitializeModulesAsync did not throw even though FailingModuleFake's InitializeEx
            // failed.
            Assert.Equal(3, log.Count(l => l.StartsWith("before-login:")));
            Assert.Equal(3, log.Count(l => l.StartsWith("initialize:")));
            // The module whose initialization failed is not released, and the account module's
            // release is the last entry in the log.
            Assert.DoesNotContain("release:FailingModuleFake", log);
            Assert.Contains("release:GamesModuleFake", log);
            Assert.Equal("release:AccountServiceModuleFake", log.Last());
        }

        [Fact]
        public void WithoutAnAccountServiceModuleEntry_TheModulesCannotBeWalked()
        {
            StartTestLogger.EnsureInitialized();
            var catalog = new ModuleCatalog();
            catalog.AddModule(new ModuleInfo("GamesModule", typeof(GamesModuleFake).AssemblyQualifiedName));
            var service = MelraZo.ModuleService.Default;
            service.Initialize(new ModuleManagerFake(), catalog, new ModuleLocator(new object[] { new GamesModuleFake(new List<string>()) }));

            // Assert.Throws requires exactly Exception, not a subclass, so this also checks the
            // type PreReleaseModules throws when the catalog has no AccountServiceModule entry.
            var error = Assert.Throws<Exception>(() => service.PreReleaseModules());

            Assert.Equal("Can not find AccountServiceModule", error.Message);
        }

        /// <summary>
        /// Records the names LoadModule receives, in call order; Run does nothing.
        /// </summary>
        private class ModuleManagerFake : IModuleManager
        {
            public readonly List<string> Loaded = new List<string>();

            public void Run()
            {
            }

            public void LoadModule(string moduleName)
            {
                Loaded.Add(moduleName);
            }
        }

        private class ModuleLocator : ServiceLocatorImplBase
        {
            private readonly object[] _modules;

            public ModuleLocator(object[] modules)
            {
                _modules = modules;
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                // Any single-instance lookup fails with the type's name, so only lookups of all
                // instances are supported.
                throw new InvalidOperationException(serviceType.Name);
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                // Only a request for every IModule gets the fake modules; any other type gets an
                // empty sequence.
                return serviceType == typeof(IModule) ? _modules : Enumerable.Empty<object>();
            }
        }

        private abstract class ModuleFake : IMelraZoModule
        {
            private readonly List<string> _log;

            protected ModuleFake(List<string> log)
            {
                _log = log;
            }

            public void Initialize()
            {
            }

            public void InitializeBeforeLogin()
            {
                Write("before-login");
            }

            /// <summary>
            /// The 10 ms delay keeps the returned task from being already finished, so the service
            /// has to await a real asynchronous initialization.
            /// </summary>
            public virtual Task InitializeEx()
            {
                Write("initialize");
                return Task.Delay(10);
            }

            public string PreUserLogout(bool canConfirm)
            {
                return null;
            }

            public Task UserLoggedOut()
            {
                return Task.FromResult(0);
            }

            public Task UserLoggedIn()
            {
                return Task.FromResult(0);
            }

            public string PreRelease(bool canConfirm)
            {
                return null;
            }

            public Task Release()
            {
                Write("release");
                return Task.FromResult(0);
            }

            protected void Write(string step)
            {
                // The log is shared by all fakes, so writes are locked in case modules run their
                // steps on different threads.
                lock (_log)
                {
                    _log.Add(step + ":" + GetType().Name);
                }
            }
        }

        private class AccountServiceModuleFake : ModuleFake
        {
            public AccountServiceModuleFake(List<string> log) : base(log) { }
        }

        private class GamesModuleFake : ModuleFake
        {
            public GamesModuleFake(List<string> log) : base(log) { }
        }

        private class FailingModuleFake : ModuleFake
        {
            public FailingModuleFake(List<string> log) : base(log) { }

            /// <summary>
            /// The exception comes after the await, so it surfaces through the returned task
            /// instead of from the call itself.
            /// </summary>
            public override async Task InitializeEx()
            {
                Write("initialize");
                await Task.Delay(10);
                throw new InvalidOperationException("initialize failed");
            }
        }
    }
}
