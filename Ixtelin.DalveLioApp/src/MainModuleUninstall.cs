/*
 * Prism module for uninstall mode. Initialize first fills the Unity container with logging,
 * serializers, view models, factories and helper services. It then places views resolved from that
 * container into the splash and main regions. The container step has to run first, because the
 * views resolved later depend on these registrations. Logging comes from an embedded log4net
 * configuration and is followed by a record of version, culture, folder contents, user identity
 * and OS details. Failures while collecting that record are logged and do not stop the
 * registrations.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;

using Microsoft.Practices.Unity;

using log4net;
using Ixtelin.DalveLioCommon;
using UpdateUtility;
using UpdateUtility.AccountManager;
namespace Ixtelin.DalveLioApp
{
    public class MainModuleUninstall : IModule
    {
        private readonly IRegionManager regionManager;
        private readonly IUnityContainer unityContainer;

        public MainModuleUninstall(IUnityContainer unityContainer, IRegionManager regionManager)
        {
            this.unityContainer = unityContainer;
            this.regionManager = regionManager;
        }

        public void Initialize()
        {
            SetupContainerForInstall();
            SetupRegionsForUninstall();
        }

        /// <summary>
        /// The logger stays null when the embedded configuration resource is absent. In that case
        /// no ILog is registered here and both diagnostic blocks below are skipped.
        /// </summary>
        private void SetupContainerForInstall()
        {
            var logger = (ILog)null;
            //Logging
            try
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Ixtelin.DalveLioApp.config.log4net"))
                {
                    if (stream != null && stream != Stream.Null)
                    {
                        // Set before Configure, so that a LogPath reference in the configuration
                        // resolves to the machine-wide application data folder.
                        log4net.GlobalContext.Properties["LogPath"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        log4net.Config.XmlConfigurator.Configure(stream);
                        logger = LogManager.GetLogger("DalveLio");
                        unityContainer.RegisterInstance<ILog>(logger);
                    }
                }
            }
            catch (Exception)
            {
                // If reading or applying the configuration throws, an EmptyLogger is registered
                // instead. ILog then still resolves for other components, and the diagnostic
                // logging below still runs against it.
                logger = new EmptyLogger();
                unityContainer.RegisterInstance<ILog>(logger);
            }

            if (logger != null)
            {
                try
                {
                    var assembly = Assembly.GetExecutingAssembly();
                    var directoryName = Path.GetDirectoryName(assembly.Location);
                    var version = assembly.GetName().Version;
                    logger.InfoFormat("DalveLio (Uninstall Mode) Version: {0}", version);
                    logger.InfoFormat("Culture: {0}", CultureInfo.CurrentCulture);
                    logger.InfoFormat("Working directory: {0}", directoryName);

                    if (!string.IsNullOrEmpty(directoryName))
                    {
                        logger.Info("Files in directory:");
                        foreach (var file in Directory.EnumerateFiles(directoryName))
                        {
                            logger.Info(file);
                        }
                    }

                    var identity = WindowsIdentity.GetCurrent();
                    logger.InfoFormat("Running as {0}", identity.Name);
                    logger.InfoFormat("Is user System: {0}", identity.IsSystem);

                    // Needs a bool registered elsewhere under the name CanShowDevice. If resolving
                    // it fails, the catch below logs the error and the remaining registrations
                    // still go ahead.
                    var canShowDevice = unityContainer.Resolve<bool>("CanShowDevice");
                    logger.InfoFormat("Can show device: {0}", canShowDevice);
                }
                catch (Exception e)
                {
                    logger.Error(string.Format("Error getting assembly info: {0}", e.Message), e);
                }
            }

            if (logger != null)
            {
                try
                {
                    logger.Info(string.Format("Framework Version: {0}", Environment.Version));
                    logger.Info(string.Format("OS Version: {0}", Environment.OSVersion));
                    logger.Info(string.Format("Is 64-bit OS: {0}", Environment.Is64BitOperatingSystem));
                }
                catch (Exception e)
                {
                    logger.Error(string.Format("Error getting environment info: {0}", e.Message), e);
                }
            }

            unityContainer.RegisterType<IHasher, Md5Hasher>();

            // Registers one unnamed default serializer and two named ones. Consumers ask for
            // ServerXmlSerializer or CryptoXmlSerializer by name, while an unnamed resolve gets
            // the data-contract serializer.
            unityContainer.RegisterType<IXmlSerializer, DataContractXmlSerializer>();
            unityContainer.RegisterType<IXmlSerializer, DefaultXmlSerializer>("ServerXmlSerializer");
            unityContainer.RegisterType<IXmlSerializer, CryptoDataContractXmlSerializer>("CryptoXmlSerializer");

            // These use Unity's default transient lifetime, so each resolve of one of these view
            // model interfaces builds a new instance.
            unityContainer.RegisterType<IProductInitializationViewModel, UninstallProductInitializationViewModel>();
            unityContainer.RegisterType<IUninstallSelectionViewModel, UninstallSelectionViewModel>();
            unityContainer.RegisterType<IUninstallAllViewModel, UninstallAllViewModel>();
            unityContainer.RegisterType<IFinishedInstallationViewModel, FinishedInstallationViewModel>();
            unityContainer.RegisterType<IFailedInstallationViewModel, FailedInstallationViewModel>();
            unityContainer.RegisterType<IProductUpdatePageViewModel, ProductUpdatePageViewModel>();

            unityContainer.RegisterType<IInstallFilePathFactory, InstallFilePathFactory>();
            unityContainer.RegisterType<IDownloadItemFactory, DownloadItemFactory>();
            unityContainer.RegisterType<IInstallItemFactory, InstallItemFactory>();
            unityContainer.RegisterType<IModuleInstallViewModelFactory, ModuleInstallViewModelFactory>();

            unityContainer.RegisterType<IImageCacher, ImageCacher>();
            unityContainer.RegisterType<ISimpleDownloader, SimpleDownloader>();
            unityContainer.RegisterType<IServicesHelper, ServicesHelper>();
            unityContainer.RegisterType<IRequestHandler, RequestHandler>();
            unityContainer.RegisterType<IUpdateUtil, UpdateUtil>();
            unityContainer.RegisterType<IAccountManager, AccountManagerClient>();
            unityContainer.RegisterType<ICleaner, Cleaner>();
            unityContainer.RegisterType<IManifestConverter, ManifestConverter>();
            unityContainer.RegisterType<IServerManifestDownloader, ServerManifestDownloader>();
            unityContainer.RegisterType<IServerDeviceInfoDownloader, ServerDeviceInfoDownloader>();
            unityContainer.RegisterType<IModuleRegistrationHelper, ModuleRegistrationHelper>();
            // The only type registration here with a container-controlled lifetime. Every resolve
            // of IProcessStarter from this container returns the same shared instance.
            unityContainer.RegisterType<IProcessStarter, ProcessStarter>(new ContainerControlledLifetimeManager());

            unityContainer.RegisterType<IDummyViewModel, DummyViewModel>();
            // A named bool value that resolves as IsUninstallMode and is always true when this
            // module has been loaded.
            unityContainer.RegisterInstance("IsUninstallMode", true);
        }

        /// <summary>
        /// The splash region starts on the product initialization view, with the uninstall
        /// selection view added beside it. The main region holds every page of the uninstall flow,
        /// each under its own name.
        /// </summary>
        private void SetupRegionsForUninstall()
        {
            IRegion mainSplashRegion = regionManager.Regions["MainRegionSplash"];
            var splashScreenView = unityContainer.Resolve<ProductInitializationView>();
            mainSplashRegion.Add(splashScreenView, "ProductInitializationView");
            mainSplashRegion.Add(unityContainer.Resolve<UninstallSelectionView>(), "UninstallSelectionView");
            mainSplashRegion.Deactivate(splashScreenView);

            // Navigating by the name ProductInitializationView makes the splash view the active
            // view of this region.
            mainSplashRegion.RequestNavigate(new Uri("ProductInitializationView", UriKind.RelativeOrAbsolute));

            IRegion mainRegion = regionManager.Regions["MainRegion"];
            mainRegion.Add(unityContainer.Resolve<DummyView>(), "DummyView");
            // UninstallSelectionView is resolved a second time here. This gives the main region
            // its own instance, separate from the one in the splash region, since one WPF element
            // cannot sit in two places in the visual tree.
            mainRegion.Add(unityContainer.Resolve<UninstallSelectionView>(), "UninstallSelectionView");
            mainRegion.Add(unityContainer.Resolve<UninstallAllView>(), "UninstallAllView");
            mainRegion.Add(unityContainer.Resolve<ProductUpdatePageView>(), "ProductUpdatePageView");
            mainRegion.Add(unityContainer.Resolve<FinishedInstallationView>(), "FinishedInstallationView");
            mainRegion.Add(unityContainer.Resolve<FailedInstallationView>(), "FailedInstallationView");
        }
    }
}
