/*
 * Defines a set of shared string names, each equal to its own field name, and a MEF-exported
 * module whose lifecycle hooks do almost nothing. Only InitializeEx acts: it registers a search
 * card and a search module with GlobalSearchService, then returns a completed task.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using MelraZo.Common.Modularity;
using MelraZo.Toolkit.Interactivity;

namespace MelraZo.Modules.Deals
{
    /// <summary>
    /// Static readonly rather than const, so other assemblies read these values at run time instead
    /// of copying them in at compile time.
    /// </summary>
    public static class CefJsNames
    {
        public static readonly string MelraZoAccountService = "MelraZoAccountService";
        public static readonly string MelraZoSettings = "MelraZoSettings";
        public static readonly string MelraZoDialog = "MelraZoDialog";
        public static readonly string MelraZoClipboard = "MelraZoClipboard";
        public static readonly string MelraZoOutBrowser = "MelraZoOutBrowser";
        public static readonly string MelraZoNavigationService = "MelraZoNavigationService";
        public static readonly string MelraZoMessageBox = "MelraZoMessageBox";
        public static readonly string MelraZoCurrentPage = "MelraZoCurrentPage";
        public static readonly string MelraZoEvents = "MelraZoEvents";
        public static readonly string MelraZoLogger = "MelraZoLogger";
        public static readonly string MelraZoGamesService = "MelraZoGamesService";

        public static readonly string IxtelinCenter = "IxtelinCenter";
    }

    /// <summary>
    /// ModuleExport lets Prism's MEF module catalog discover and construct this class under its own
    /// type.
    /// </summary>
    [ModuleExport(typeof(DealsModule))]
    public class DealsModule : IMelraZoModule
    {
        [ImportingConstructor]
        public DealsModule()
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
            GlobalSearchService.RegisterSearchCard("Deals_SearchCard");
            GlobalSearchService.RegisterSearchModule("Deals_SearchModule");

            // Task.FromResult gives an already completed task, so awaiting callers continue at
            // once.
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Returns null whatever canConfirm is.
        /// </summary>
        public string PreRelease(bool canConfirm)
        {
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
