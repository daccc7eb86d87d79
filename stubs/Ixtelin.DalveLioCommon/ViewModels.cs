// Stand-in for the view models of the maker's installer library Ixtelin.DalveLioCommon (not shipped): the
// install pages (initialization, product, info, installation, finished, failed, network error) and the
// uninstall pages (selection, uninstall all, product update), moving between the splash region and the
// shell's region and reporting progress on the taskbar.
namespace Ixtelin.DalveLioCommon
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Windows.Shell;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.Prism.Regions;
    using Unity;
    using UpdateUtility;

    public static class RegionNames
    {
        public const string MainRegionSplash = "MainRegionSplash";

        public const string MainRegion = "MainRegion";
    }

    /// <summary>A page: loads its data each time it is navigated to.</summary>
    public abstract class PageViewModel : BindableBase, INavigationAware
    {
        protected PageViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.RegionManager = regionManager;
            this.EventAggregator = eventAggregator;
            this.CloseCommand = new DelegateCommand(() => System.Windows.Application.Current.Shutdown());
        }

        public ICommand CloseCommand { get; private set; }

        protected IRegionManager RegionManager { get; private set; }

        protected IEventAggregator EventAggregator { get; private set; }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>Shows a page of the shell, sliding in the given direction (on the UI thread).</summary>
        protected void NavigateTo(string view, NavigationDirection direction)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                this.EventAggregator.GetEvent<NavigatePageEvent>().Publish(new NavigatePageEventArgs(direction));
                this.RegionManager.RequestNavigate(RegionNames.MainRegion, view);
            });
        }

        /// <summary>Hands over from the splash screen to the shell, showing the given page there.</summary>
        protected void CloseSplashScreenAndShow(string view)
        {
            // Queued, so that a page asked for while the module is still filling the regions is found.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.RegionManager.RequestNavigate(RegionNames.MainRegion, view);
                this.EventAggregator.GetEvent<CloseSplashScreenEvent>().Publish(EventArgs.Empty);
            }));
        }

        protected void ReportProgress(TaskbarItemProgressState state, double progress)
        {
            this.EventAggregator.GetEvent<TaskbarProgressEvent>().Publish(new TaskbarProgressEventArgs(state, progress));
        }
    }

    public interface IDummyViewModel
    {
    }

    /// <summary>The shell's placeholder page until a real one is shown.</summary>
    public class DummyViewModel : IDummyViewModel
    {
    }

    public interface IProductInitializationViewModel
    {
    }

    /// <summary>Install mode: downloads the product manifest; the shell then shows the product page.</summary>
    public class DynamicProductInitializationViewModel : PageViewModel, IProductInitializationViewModel
    {
        private readonly IServerManifestDownloader serverManifestDownloader;

        public DynamicProductInitializationViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IServerManifestDownloader serverManifestDownloader)
            : base(regionManager, eventAggregator)
        {
            this.serverManifestDownloader = serverManifestDownloader;
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            Task.Run(() => this.serverManifestDownloader.Download()).ContinueWith(
                t => System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (t.IsFaulted)
                    {
                        this.RegionManager.RequestNavigate(RegionNames.MainRegionSplash, "NetworkErrorView");
                    }
                    else
                    {
                        this.CloseSplashScreenAndShow("ProductPageView");
                    }
                }));
        }
    }

    /// <summary>Uninstall mode: the shell shows the installed modules to choose from.</summary>
    public class UninstallProductInitializationViewModel : PageViewModel, IProductInitializationViewModel
    {
        public UninstallProductInitializationViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
            : base(regionManager, eventAggregator)
        {
        }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.CloseSplashScreenAndShow("UninstallSelectionView");
        }
    }

    public interface INetworkErrorViewModel
    {
        ICommand RetryCommand { get; }

        ICommand CloseCommand { get; }
    }

    public class NetworkErrorViewModel : PageViewModel, INetworkErrorViewModel
    {
        public NetworkErrorViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
            : base(regionManager, eventAggregator)
        {
            this.RetryCommand = new DelegateCommand(() => this.RegionManager.RequestNavigate(RegionNames.MainRegionSplash, "ProductInitializationView"));
        }

        public ICommand RetryCommand { get; private set; }
    }

    public interface IProductPageViewModel
    {
        ProductManifest Manifest { get; }

        ICommand InstallCommand { get; }

        ICommand InfoCommand { get; }
    }

    /// <summary>The product as the downloaded manifest describes it.</summary>
    public class ProductPageViewModel : PageViewModel, IProductPageViewModel
    {
        private readonly IServerManifestDownloader serverManifestDownloader;

        public ProductPageViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IServerManifestDownloader serverManifestDownloader)
            : base(regionManager, eventAggregator)
        {
            this.serverManifestDownloader = serverManifestDownloader;
            this.InstallCommand = new DelegateCommand(() => this.NavigateTo("InstallationPageView", NavigationDirection.Forward));
            this.InfoCommand = new DelegateCommand(() => this.NavigateTo("ProductInfoView", NavigationDirection.Forward));
        }

        public ProductManifest Manifest => this.serverManifestDownloader.Manifest;

        public ICommand InstallCommand { get; private set; }

        public ICommand InfoCommand { get; private set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.OnPropertyChanged(nameof(this.Manifest));
        }
    }

    /// <summary>Stands in the splash region so that nothing is loaded from the server there.</summary>
    public class ProductPageDummyViewModel : IProductPageViewModel
    {
        public ProductManifest Manifest => null;

        public ICommand InstallCommand => null;

        public ICommand InfoCommand => null;
    }

    public interface IProductInfoViewModel
    {
        ProductManifest Manifest { get; }

        ICommand BackCommand { get; }
    }

    /// <summary>The product's description and modules.</summary>
    public class ProductInfoViewModel : PageViewModel, IProductInfoViewModel
    {
        private readonly IServerManifestDownloader serverManifestDownloader;

        public ProductInfoViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IServerManifestDownloader serverManifestDownloader)
            : base(regionManager, eventAggregator)
        {
            this.serverManifestDownloader = serverManifestDownloader;
            this.BackCommand = new DelegateCommand(() => this.NavigateTo("ProductPageView", NavigationDirection.Backward));
        }

        public ProductManifest Manifest => this.serverManifestDownloader.Manifest;

        public ICommand BackCommand { get; private set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.OnPropertyChanged(nameof(this.Manifest));
        }
    }

    public class ProductInfoDummyViewModel : IProductInfoViewModel
    {
        public ProductManifest Manifest => null;

        public ICommand BackCommand => null;
    }

    /// <summary>One module on the installation page.</summary>
    public class ModuleInstallViewModel : BindableBase
    {
        private double progress;

        public ModuleInstallViewModel(ModuleManifest module)
        {
            this.Module = module;
        }

        public ModuleManifest Module { get; private set; }

        public double Progress
        {
            get { return this.progress; }
            set { this.SetProperty(ref this.progress, value); }
        }
    }

    public interface IModuleInstallViewModelFactory
    {
        ModuleInstallViewModel Create(ModuleManifest module);
    }

    public class ModuleInstallViewModelFactory : IModuleInstallViewModelFactory
    {
        public ModuleInstallViewModel Create(ModuleManifest module)
        {
            return new ModuleInstallViewModel(module);
        }
    }

    public interface IInstallationPageViewModel
    {
        ObservableCollection<ModuleInstallViewModel> Modules { get; }
    }

    /// <summary>
    /// Downloads each module of the manifest, checks its MD5, puts it into the install folder and
    /// records what was installed; the taskbar shows the overall progress.
    /// </summary>
    public class InstallationPageViewModel : PageViewModel, IInstallationPageViewModel
    {
        private readonly IServerManifestDownloader serverManifestDownloader;
        private readonly IModuleInstallViewModelFactory moduleInstallViewModelFactory;
        private readonly IDownloadItemFactory downloadItemFactory;
        private readonly IInstallItemFactory installItemFactory;
        private readonly IInstallFilePathFactory installFilePathFactory;
        private readonly ISimpleDownloader simpleDownloader;
        private readonly IHasher hasher;
        private readonly IModuleRegistrationHelper moduleRegistrationHelper;

        public InstallationPageViewModel(
            IRegionManager regionManager,
            IEventAggregator eventAggregator,
            IServerManifestDownloader serverManifestDownloader,
            IModuleInstallViewModelFactory moduleInstallViewModelFactory,
            IDownloadItemFactory downloadItemFactory,
            IInstallItemFactory installItemFactory,
            IInstallFilePathFactory installFilePathFactory,
            ISimpleDownloader simpleDownloader,
            IHasher hasher,
            IModuleRegistrationHelper moduleRegistrationHelper)
            : base(regionManager, eventAggregator)
        {
            this.serverManifestDownloader = serverManifestDownloader;
            this.moduleInstallViewModelFactory = moduleInstallViewModelFactory;
            this.downloadItemFactory = downloadItemFactory;
            this.installItemFactory = installItemFactory;
            this.installFilePathFactory = installFilePathFactory;
            this.simpleDownloader = simpleDownloader;
            this.hasher = hasher;
            this.moduleRegistrationHelper = moduleRegistrationHelper;
        }

        public ObservableCollection<ModuleInstallViewModel> Modules { get; } = new ObservableCollection<ModuleInstallViewModel>();

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            var manifest = this.serverManifestDownloader.Manifest;
            this.Modules.Clear();
            foreach (var module in manifest.Modules)
            {
                this.Modules.Add(this.moduleInstallViewModelFactory.Create(module));
            }

            var modules = this.Modules.ToList();
            Task.Run(() => this.Install(manifest, modules)).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    this.ReportProgress(TaskbarItemProgressState.Error, 1);
                    this.NavigateTo("FailedInstallationView", NavigationDirection.Forward);
                }
                else
                {
                    this.ReportProgress(TaskbarItemProgressState.None, 0);
                    this.NavigateTo("FinishedInstallationView", NavigationDirection.Forward);
                }
            });
        }

        private void Install(ProductManifest manifest, List<ModuleInstallViewModel> modules)
        {
            var installDirectory = this.installFilePathFactory.GetInstallDirectory(manifest);
            var installed = this.moduleRegistrationHelper.Load() ?? new InstalledProduct();
            installed.Name = manifest.Name;
            installed.Version = manifest.Version;
            installed.Executable = manifest.Executable;
            installed.InstallDirectory = installDirectory;

            for (int i = 0; i < modules.Count; i++)
            {
                var module = modules[i];
                var downloadItem = this.downloadItemFactory.Create(module.Module);
                int index = i;
                this.simpleDownloader.Download(downloadItem.Url, downloadItem.TargetPath, p =>
                {
                    module.Progress = p;
                    this.ReportProgress(TaskbarItemProgressState.Normal, (index + p) / modules.Count);
                });

                if (!string.IsNullOrEmpty(downloadItem.Md5) && !string.Equals(this.hasher.ComputeHash(downloadItem.TargetPath), downloadItem.Md5, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidDataException(string.Format("{0}: MD5 mismatch", module.Module.Name));
                }

                var files = this.installItemFactory.Create(downloadItem, installDirectory).Install();
                File.Delete(downloadItem.TargetPath);
                installed.Modules.RemoveAll(m => m.Name == module.Module.Name);
                installed.Modules.Add(new InstalledModule { Name = module.Module.Name, Version = module.Module.Version, Files = files });
                this.moduleRegistrationHelper.Save(installed);
            }
        }
    }

    public interface IFinishedInstallationViewModel
    {
        ICommand LaunchCommand { get; }

        ICommand CloseCommand { get; }
    }

    public class FinishedInstallationViewModel : PageViewModel, IFinishedInstallationViewModel
    {
        public FinishedInstallationViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IModuleRegistrationHelper moduleRegistrationHelper, IProcessStarter processStarter, [Dependency("IsUninstallMode")] bool isUninstallMode)
            : base(regionManager, eventAggregator)
        {
            this.LaunchCommand = new DelegateCommand(
                () =>
                {
                    var product = moduleRegistrationHelper.Load();
                    processStarter.Start(Path.Combine(product.InstallDirectory, product.Executable), string.Empty);
                    System.Windows.Application.Current.Shutdown();
                },
                () => !isUninstallMode);
        }

        public ICommand LaunchCommand { get; private set; }
    }

    public interface IFailedInstallationViewModel
    {
        ICommand CloseCommand { get; }
    }

    public class FailedInstallationViewModel : PageViewModel, IFailedInstallationViewModel
    {
        public FailedInstallationViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
            : base(regionManager, eventAggregator)
        {
        }
    }

    /// <summary>One installed module on the uninstall page.</summary>
    public class UninstallItemViewModel : BindableBase
    {
        private bool isSelected;

        public UninstallItemViewModel(InstalledModule module)
        {
            this.Module = module;
        }

        public InstalledModule Module { get; private set; }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set { this.SetProperty(ref this.isSelected, value); }
        }
    }

    /// <summary>Removes modules from the install folder and from the record, showing progress on the taskbar.</summary>
    public abstract class UninstallPageViewModel : PageViewModel
    {
        private readonly IModuleRegistrationHelper moduleRegistrationHelper;
        private readonly ICleaner cleaner;

        protected UninstallPageViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IModuleRegistrationHelper moduleRegistrationHelper, ICleaner cleaner)
            : base(regionManager, eventAggregator)
        {
            this.moduleRegistrationHelper = moduleRegistrationHelper;
            this.cleaner = cleaner;
        }

        protected InstalledProduct LoadInstalled()
        {
            return this.moduleRegistrationHelper.Load();
        }

        protected void Uninstall(IList<string> moduleNames)
        {
            Task.Run(() =>
            {
                var product = this.moduleRegistrationHelper.Load();
                var modules = product.Modules.Where(m => moduleNames.Contains(m.Name)).ToList();
                for (int i = 0; i < modules.Count; i++)
                {
                    this.cleaner.Remove(modules[i], product.InstallDirectory);
                    product.Modules.Remove(modules[i]);
                    this.ReportProgress(TaskbarItemProgressState.Normal, (i + 1.0) / modules.Count);
                }

                if (product.Modules.Count == 0)
                {
                    this.moduleRegistrationHelper.Delete();
                }
                else
                {
                    this.moduleRegistrationHelper.Save(product);
                }
            }).ContinueWith(t =>
            {
                this.ReportProgress(t.IsFaulted ? TaskbarItemProgressState.Error : TaskbarItemProgressState.None, t.IsFaulted ? 1 : 0);
                this.NavigateTo(t.IsFaulted ? "FailedInstallationView" : "FinishedInstallationView", NavigationDirection.Forward);
            });
        }
    }

    public interface IUninstallSelectionViewModel
    {
        ObservableCollection<UninstallItemViewModel> Modules { get; }

        ICommand UninstallSelectedCommand { get; }

        ICommand UninstallAllCommand { get; }

        ICommand UpdateCommand { get; }
    }

    public class UninstallSelectionViewModel : UninstallPageViewModel, IUninstallSelectionViewModel
    {
        public UninstallSelectionViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IModuleRegistrationHelper moduleRegistrationHelper, ICleaner cleaner)
            : base(regionManager, eventAggregator, moduleRegistrationHelper, cleaner)
        {
            this.UninstallSelectedCommand = new DelegateCommand(() => this.Uninstall(this.Modules.Where(m => m.IsSelected).Select(m => m.Module.Name).ToList()));
            this.UninstallAllCommand = new DelegateCommand(() => this.NavigateTo("UninstallAllView", NavigationDirection.Forward));
            this.UpdateCommand = new DelegateCommand(() => this.NavigateTo("ProductUpdatePageView", NavigationDirection.Forward));
        }

        public ObservableCollection<UninstallItemViewModel> Modules { get; } = new ObservableCollection<UninstallItemViewModel>();

        public ICommand UninstallSelectedCommand { get; private set; }

        public ICommand UninstallAllCommand { get; private set; }

        public ICommand UpdateCommand { get; private set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.Modules.Clear();
            var product = this.LoadInstalled();
            foreach (var module in product?.Modules ?? new List<InstalledModule>())
            {
                this.Modules.Add(new UninstallItemViewModel(module));
            }
        }
    }

    public interface IUninstallAllViewModel
    {
        InstalledProduct Product { get; }

        ICommand UninstallCommand { get; }

        ICommand BackCommand { get; }
    }

    public class UninstallAllViewModel : UninstallPageViewModel, IUninstallAllViewModel
    {
        private InstalledProduct product;

        public UninstallAllViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IModuleRegistrationHelper moduleRegistrationHelper, ICleaner cleaner)
            : base(regionManager, eventAggregator, moduleRegistrationHelper, cleaner)
        {
            this.UninstallCommand = new DelegateCommand(() => this.Uninstall(this.product.Modules.Select(m => m.Name).ToList()));
            this.BackCommand = new DelegateCommand(() => this.NavigateTo("UninstallSelectionView", NavigationDirection.Backward));
        }

        public InstalledProduct Product
        {
            get { return this.product; }
            private set { this.SetProperty(ref this.product, value); }
        }

        public ICommand UninstallCommand { get; private set; }

        public ICommand BackCommand { get; private set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.Product = this.LoadInstalled() ?? new InstalledProduct();
        }
    }

    public interface IProductUpdatePageViewModel
    {
        ObservableCollection<ModuleManifest> Updates { get; }

        ICommand UpdateCommand { get; }

        ICommand BackCommand { get; }
    }

    /// <summary>Lists the modules the server has in a newer version; updating runs the installer in install mode.</summary>
    public class ProductUpdatePageViewModel : PageViewModel, IProductUpdatePageViewModel
    {
        private readonly IServerManifestDownloader serverManifestDownloader;
        private readonly IModuleRegistrationHelper moduleRegistrationHelper;
        private readonly IUpdateUtil updateUtil;

        public ProductUpdatePageViewModel(IRegionManager regionManager, IEventAggregator eventAggregator, IServerManifestDownloader serverManifestDownloader, IModuleRegistrationHelper moduleRegistrationHelper, IUpdateUtil updateUtil, IProcessStarter processStarter)
            : base(regionManager, eventAggregator)
        {
            this.serverManifestDownloader = serverManifestDownloader;
            this.moduleRegistrationHelper = moduleRegistrationHelper;
            this.updateUtil = updateUtil;
            this.UpdateCommand = new DelegateCommand(() =>
            {
                processStarter.Start(Assembly.GetEntryAssembly().Location, string.Empty);
                System.Windows.Application.Current.Shutdown();
            });
            this.BackCommand = new DelegateCommand(() => this.NavigateTo("UninstallSelectionView", NavigationDirection.Backward));
        }

        public ObservableCollection<ModuleManifest> Updates { get; } = new ObservableCollection<ModuleManifest>();

        public ICommand UpdateCommand { get; private set; }

        public ICommand BackCommand { get; private set; }

        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.Updates.Clear();
            var installed = this.moduleRegistrationHelper.Load() ?? new InstalledProduct();
            Task.Run(() => this.serverManifestDownloader.Download()).ContinueWith(t => System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (t.IsFaulted)
                {
                    return;
                }

                foreach (var module in t.Result.Modules)
                {
                    var current = installed.Modules.FirstOrDefault(m => m.Name == module.Name);
                    if (current == null || this.updateUtil.IsNewer(current.Version, module.Version))
                    {
                        this.Updates.Add(module);
                    }
                }
            }));
        }
    }
}
