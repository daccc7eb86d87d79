using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Threading.Tasks;
using MelraZo.Interfaces.Account;
using MelraZo.Interfaces.Account.Model;
using MelraZo.Interfaces.Gamecaster.Interfaces;
using MelraZo.Services.Gamecaster;
using MelraZo.Tests.Deals;
using Microsoft.Practices.Prism.Modularity;
using Xunit;

namespace MelraZo.Tests.Gamecaster
{
    /// <summary>
    /// MEF composes the gamecaster service module (and the media service over it) from 003's parts
    /// and the account service's exports.
    /// </summary>
    public class ModuleCompositionTests
    {
        [Fact]
        public void ModuleIsComposed()
        {
            GamecasterTestEnvironment.EnsureInitialized();
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(GamecasterServiceModule).Assembly), new TypeCatalog(typeof(AccountExports)));
            using (var container = new CompositionContainer(catalog))
            {
                var module = container.GetExportedValue<GamecasterServiceModule>();

                Assert.Contains(module, container.GetExportedValues<IModule>());
                Assert.IsType<GameCasterService>(container.GetExportedValue<IGameCaster>());
            }
        }

        /// <summary>The account service's exports the gamecaster imports; none is called here.</summary>
        public class AccountExports
        {
            [Export(typeof(IAccountService))]
            public IAccountService AccountService = new FakeAccountService();

            [Export(typeof(IActivationService))]
            public IActivationService ActivationService = new UnusedAccountParts();

            [Export(typeof(IComponentService))]
            public IComponentService ComponentService = new UnusedAccountParts();

            [Export(typeof(IShareClient))]
            public IShareClient ShareClient = new UnusedAccountParts();
        }

        private sealed class UnusedAccountParts : IActivationService, IComponentService, IShareClient
        {
            public void SetUser(string accountName, Func<string> GetTokenfunc) { throw new NotSupportedException(); }
            public ActivationData GetActivationInfo() { throw new NotSupportedException(); }
            public Task<ActivationData> GetActivationInfoAsync() { throw new NotSupportedException(); }
            public Task OcuppyProFuncion() { throw new NotSupportedException(); }
            public Task ReleaseProFunction() { throw new NotSupportedException(); }
            public void SetTempProStatus(bool isPro) { throw new NotSupportedException(); }
            public void Dispose() { }
            public Task Verify() { throw new NotSupportedException(); }
            public Task<bool> Active(string key) { throw new NotSupportedException(); }
            public Task<bool> DetectComponent(ComponentTypes component) { throw new NotSupportedException(); }
            public Task StartDownloadComponent(ComponentTypes component) { throw new NotSupportedException(); }
            public void Init(ThirdpartPlatforms platform) { throw new NotSupportedException(); }
            public Task<bool> IsLogin() { throw new NotSupportedException(); }
            public Task<bool> Login() { throw new NotSupportedException(); }
            public Task<bool> Logout() { throw new NotSupportedException(); }
            public Task<bool> ShareText(string text) { throw new NotSupportedException(); }
            public Task SharePicture(string FullPath, string description) { throw new NotSupportedException(); }
            public Task ShareVideo(string FullPath, string title, string description, string category = "") { throw new NotSupportedException(); }
            public void CancelSharePicture() { throw new NotSupportedException(); }
            public void CancelShareVideo() { throw new NotSupportedException(); }
            public event EventHandler<ShareProgress> ShareProgressChanged { add { } remove { } }
            public event EventHandler<ShareResult> ShareCompleted { add { } remove { } }
        }
    }
}
