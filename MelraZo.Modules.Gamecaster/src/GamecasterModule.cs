/*
 * Registers the Gamecaster module with Prism through MEF as one shared instance. Every lifecycle
 * hook from IModule and IMelraZoModule is implemented as a no-op.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using MelraZo.Common.Modularity;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace MelraZo.Modules.Gamecaster
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ModuleExport(typeof(GamecasterModule))]
    public class GamecasterModule : BindableBase, IMelraZoModule, IModule
    {
        [ImportingConstructor]
        public GamecasterModule()
        {
             
        }

        public void Initialize()
        {

        }

        public void InitializeBeforeLogin()
        {
        }

        public Task InitializeEx()
        {
            // Each Task-returning hook hands back an already completed task, so an awaiting caller
            // resumes at once with no work done here.
            return Task.FromResult<object>(null);
        }

        public string PreRelease(bool canConfirm)
        {
            // PreRelease and PreUserLogout ignore canConfirm and return null.
            return null;
        }

        public string PreUserLogout(bool canConfirm)
        {
            return null;
        }

        public Task Release()
        {
            return Task.FromResult<object>(null);
        }

        public Task UserLoggedOut()
        {
            return Task.FromResult<object>(null);
        }

        public Task UserLoggedIn()
        {
            return Task.FromResult<object>(null);
        }
    }
}
