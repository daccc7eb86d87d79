/*
 * Sets up the install-mode application when Prism loads the module. Initialize first fills the
 * shared Unity container with a logger and the interface-to-class mappings, then builds the two
 * regions from views resolved out of that same container. The order matters: SetupContainer's
 * registrations must be in place before SetupRegions resolves any view. Along the way it logs
 * assembly, user and environment details. Errors in those logging steps are caught and logged, so
 * module setup continues past them.
 */
namespace Ixtelin.DalveLioApp
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    using log4net;
    using log4net.Config;

    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;

    using Ixtelin.DalveLioCommon;

    using UpdateUtility;

    /// <summary>
    /// DalveLio's main module (install mode)
    /// </summary>
    public class MainModule : IModule
    {
        /// <summary>
        /// Supplied by the constructor and shared by both setup steps; the container holds every
        /// registration this module makes and later resolves.
        /// </summary>
        private readonly IRegionManager regionManager;
        private readonly IUnityContainer unityContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainModule"/> class.
        /// Sets the region and container fields. IModule implementation.
        /// </summary>
        /// <param name="unityContainer">The unity container.</param>
        /// <param name="regionManager">The region manager.</param>
        public MainModule(IUnityContainer unityContainer, IRegionManager regionManager)
        {
            this.unityContainer = unityContainer;
            this.regionManager = regionManager;
        }

        /// <summary>
        /// Initializes the module. IModule implementation.
        /// </summary>
        public void Initialize()
        {
            // Registration must come before region setup, because SetupRegions resolves its views
            // and view models through the container.
            this.SetupContainer();
            this.SetupRegions();
        }

        private void SetupContainer()
        {
            // Stays null if the embedded resource is missing and nothing throws; both logging
            // blocks below are then skipped and this method registers no ILog at all.
            ILog logger = null;

            // Create log4net logger
            try
            {
                // The resource name must match the embedded config resource exactly; a lookup that
                // finds nothing yields null, which the check below screens out.
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Ixtelin.DalveLioApp.config.log4net"))
                {
                    if (stream != Stream.Null && stream != null)
                    {
                        // Set before Configure so that anything in the log4net config that reads
                        // the LogPath property sees the common application data folder.
                        log4net.GlobalContext.Properties["LogPath"] = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
                        XmlConfigurator.Configure(stream);
                        logger = LogManager.GetLogger("DalveLio");
                        // RegisterInstance infers ILog from the variable's declared type, so every
                        // later resolve of ILog returns this same logger.
                        this.unityContainer.RegisterInstance(logger);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure while configuring falls back to an EmptyLogger instance, still
                // registered as ILog, so later resolves of ILog find a registration.
                logger = new EmptyLogger();
                this.unityContainer.RegisterInstance(logger);
                // Fallthrough, no exception because this is not a hard failing error (archival)
            }

            if (logger != null)
            {
                try
                {
                    // get info about current running assembly and log it
                    var currentAssembly = Assembly.GetExecutingAssembly();
                    // GetDirectoryName can return null or empty, which is why the file listing
                    // below is guarded by IsNullOrEmpty.
                    var installDirectory = Path.GetDirectoryName(currentAssembly.Location);
                    var runningAsmVer = currentAssembly.GetName().Version;

                    logger.InfoFormat("DalveLio (Install Mode) Version: {0}", runningAsmVer);
                    logger.InfoFormat("Culture: {0}", CultureInfo.CurrentCulture);
                    logger.InfoFormat("Working directory: {0}", installDirectory);

                    // List files in the working directory
                    if (!string.IsNullOrEmpty(installDirectory))
                    {
                        logger.Info("Files in directory:");
                        // Lists only the top level of the directory; subfolders are not walked.
                        foreach (var file in Directory.EnumerateFiles(installDirectory))
                        {
                            logger.Info(file);
                        }
                    }

                    // print current user info
                    var ident = System.Security.Principal.WindowsIdentity.GetCurrent();
                    logger.InfoFormat("Running as {0}", ident.Name);
                    logger.InfoFormat("Is user System: {0}", ident.IsSystem);

                    // Figures out whether Installer can show device page (won't be able to access it if running as system)
                    var canShowDevice = this.unityContainer.Resolve<bool>("CanShowDevice");
                    // The named bool "CanShowDevice" is not registered in this method, so it must
                    // already be in the container; if it is missing the resolve throws, and the
                    // catch below logs the error after the earlier lines have already been
                    // written.
                    logger.InfoFormat("Can show device: {0}", canShowDevice);
                }
                catch (Exception ex)
                {
                    // Passing the exception as well as its message lets log4net record the stack
                    // trace.
                    logger.Error(String.Format("Error getting assembly info: {0}", ex.Message), ex);
                }
            }

            // A separate try block, so a failure while gathering assembly or user info does not
            // stop the environment details from being logged, and the reverse.
            if (logger != null)
            {
                try
                {
                    logger.Info(String.Format("Framework Version: {0}", System.Environment.Version));
                    logger.Info(String.Format("OS Version: {0}", System.Environment.OSVersion));
                    logger.Info(String.Format("Is 64-bit OS: {0}", System.Environment.Is64BitOperatingSystem));
                }
                catch (Exception ex)
                {
                    logger.Error(String.Format("Error getting environment info: {0}", ex.Message), ex);
                }
            }

            // Unity builds a new instance on each resolve for these mappings, because no lifetime
            // manager is given.
            this.unityContainer.RegisterType<IHasher, Md5Hasher>();
            this.unityContainer.RegisterType<IXmlSerializer, DataContractXmlSerializer>();
            // The unnamed IXmlSerializer mapping (DataContractXmlSerializer) is the default; the
            // two named mappings are chosen only when a consumer asks for "ServerXmlSerializer" or
            // "CryptoXmlSerializer" by name.
            this.unityContainer.RegisterType<IXmlSerializer, DefaultXmlSerializer>("ServerXmlSerializer");
            this.unityContainer.RegisterType<IXmlSerializer, CryptoDataContractXmlSerializer>("CryptoXmlSerializer");
            this.unityContainer.RegisterType<IProductInitializationViewModel, DynamicProductInitializationViewModel>();
            this.unityContainer.RegisterType<IInstallationPageViewModel, InstallationPageViewModel>();
            this.unityContainer.RegisterType<IProductPageViewModel, ProductPageViewModel>();    
            this.unityContainer.RegisterType<IInstallFilePathFactory, InstallFilePathFactory>();
            this.unityContainer.RegisterType<IDownloadItemFactory, DownloadItemFactory>();    
            this.unityContainer.RegisterType<IInstallItemFactory, InstallItemFactory>();   
            this.unityContainer.RegisterType<IModuleInstallViewModelFactory, ModuleInstallViewModelFactory>(); 
            this.unityContainer.RegisterType<IFinishedInstallationViewModel, FinishedInstallationViewModel>();
            this.unityContainer.RegisterType<IFailedInstallationViewModel, FailedInstallationViewModel>();
            this.unityContainer.RegisterType<IProductInfoViewModel, ProductInfoViewModel>();
            this.unityContainer.RegisterType<INetworkErrorViewModel, NetworkErrorViewModel>();
            this.unityContainer.RegisterType<IImageCacher, ImageCacher>();
            this.unityContainer.RegisterType<ISimpleDownloader, SimpleDownloader>();
            this.unityContainer.RegisterType<IServicesHelper, ServicesHelper>();
            this.unityContainer.RegisterType<IRequestHandler, RequestHandler>();
            this.unityContainer.RegisterType<IUpdateUtil, UpdateUtil>();
            this.unityContainer.RegisterType<UpdateUtility.AccountManager.IAccountManager, UpdateUtility.AccountManager.AccountManagerClient>();
            this.unityContainer.RegisterType<ICleaner, Cleaner>();
            this.unityContainer.RegisterType<IManifestConverter, ManifestConverter>();
            this.unityContainer.RegisterType<IServerManifestDownloader, ServerManifestDownloader>();
            this.unityContainer.RegisterType<IServerDeviceInfoDownloader, ServerDeviceInfoDownloader>();
            this.unityContainer.RegisterType<IModuleRegistrationHelper, ModuleRegistrationHelper>();
            // ContainerControlledLifetimeManager makes IProcessStarter a single instance per
            // container, unlike the per-resolve mappings around it.
            this.unityContainer.RegisterType<IProcessStarter, ProcessStarter>(new ContainerControlledLifetimeManager());
            this.unityContainer.RegisterType<IDummyViewModel, DummyViewModel>();
            
            // Named flag set to false because this module runs the install mode; consumers read it
            // by the name "IsUninstallMode".
            this.unityContainer.RegisterInstance("IsUninstallMode", false);
        }

        /// <summary>
        /// Sets the regions.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "AL-6025")]
        private void SetupRegions()
        {
            // The splash screen. Uses a separate region, containing only one
            // element, in order to not obscure the rest of the install UI.
            var mainRegionSplash = this.regionManager.Regions["MainRegionSplash"];
            // Concrete view types need no registration; Unity builds them directly.
            var productInitializationView = this.unityContainer.Resolve<ProductInitializationView>();

            // Set up the dummy installation page with a dummy ViewModel.
            // This will allow us to not load data from the server unless necessary.
            var productPageViewModelDummy = this.unityContainer.Resolve<ProductPageDummyViewModel>();
            // The named registration pins the constructor argument to the one dummy view model
            // resolved above. Resolving "ProductPageViewDummy" yields a view bound to that shared
            // instance, while the unnamed resolve of ProductPageView in the main region uses
            // Unity's normal constructor injection.
            this.unityContainer.RegisterType<ProductPageView>(
                "ProductPageViewDummy",
                new InjectionConstructor(productPageViewModelDummy));

            // Set up the dummy install info page with a dummy ViewModel
            var productInfoViewModelDummy = this.unityContainer.Resolve<ProductInfoDummyViewModel>();
            // Same pattern as the product page: the "ProductInfoViewDummy" name binds this view to
            // the single dummy info view model.
            this.unityContainer.RegisterType<ProductInfoView>(
                "ProductInfoViewDummy",
                new InjectionConstructor(productInfoViewModelDummy));

            // The second argument is the region name that each view is looked up and navigated by;
            // two of these names match views added to the main region below.
            mainRegionSplash.Add(productInitializationView, "ProductInitializationView");
            mainRegionSplash.Add(this.unityContainer.Resolve<ProductInfoView>("ProductInfoViewDummy"), "ProductInfoView");
            mainRegionSplash.Add(this.unityContainer.Resolve<ProductPageView>("ProductPageViewDummy"), "ProductPageView");
            mainRegionSplash.Add(this.unityContainer.Resolve<NetworkErrorView>(), "NetworkErrorView");

            // The view is deactivated and then reached through a navigation request; the Uri text
            // matches both its type name and the name it was added under.
            mainRegionSplash.Deactivate(productInitializationView);
            mainRegionSplash.RequestNavigate(new Uri("ProductInitializationView", UriKind.RelativeOrAbsolute));

            // Set up the views to be used in the main window
            var mainRegion = this.regionManager.Regions["MainRegion"];
            // Kept in a variable only so it can be added under its own name; it is the first view
            // put into the main region.
            var dummyView = this.unityContainer.Resolve<DummyView>();

            mainRegion.Add(dummyView, "DummyView");
            // These unnamed resolves use the real view models from SetupContainer's mappings,
            // unlike the dummy-bound copies in the splash region.
            mainRegion.Add(this.unityContainer.Resolve<ProductInfoView>(), "ProductInfoView");
            mainRegion.Add(this.unityContainer.Resolve<ProductPageView>(), "ProductPageView");
            mainRegion.Add(this.unityContainer.Resolve<InstallationPageView>(), "InstallationPageView");
            mainRegion.Add(this.unityContainer.Resolve<FinishedInstallationView>(), "FinishedInstallationView");
            mainRegion.Add(this.unityContainer.Resolve<FailedInstallationView>(), "FailedInstallationView");
        }
    }
}
