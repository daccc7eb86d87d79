/*
 * Extends Prism's IModule with lifecycle hooks around login, logout and release; both Pre methods
 * take a confirm flag and return a string.
 */
using System.Threading.Tasks;

namespace MelraZo.Common.Modularity
{
    public interface IMelraZoModule : Microsoft.Practices.Prism.Modularity.IModule
    {
        void InitializeBeforeLogin();

        Task InitializeEx();

        string PreUserLogout(bool canConfirm);

        Task UserLoggedOut();

        Task UserLoggedIn();

        string PreRelease(bool canConfirm);

        Task Release();
    }
}
