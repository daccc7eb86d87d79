// Stands in for Prism 5 Microsoft.Practices.Prism.MefExtensions (MefBootstrapper, MefServiceLocatorAdapter); written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    /// <summary>
    /// Starts a MEF-composed application. Run: logger, module catalog, aggregate catalog (plus the
    /// default navigation loader/journal when nothing exports one), container with the
    /// bootstrapper's services, service locator, shell (its region manager set and regions
    /// created), InitializeShell, then the modules.
    /// </summary>
    public abstract class MefBootstrapper
    {
        protected ILoggerFacade Logger { get; set; }

        protected IModuleCatalog ModuleCatalog { get; set; }

        protected DependencyObject Shell { get; set; }

        protected AggregateCatalog AggregateCatalog { get; set; }

        protected CompositionContainer Container { get; set; }

        public void Run()
        {
            Run(true);
        }

        public virtual void Run(bool runWithDefaultConfiguration)
        {
            Logger = CreateLogger();
            if (Logger == null)
            {
                throw new InvalidOperationException("The ILoggerFacade is required and cannot be null.");
            }
            Logger.Log("Creating the module catalog.", Category.Debug, Priority.Low);
            ModuleCatalog = CreateModuleCatalog();
            if (ModuleCatalog == null)
            {
                throw new InvalidOperationException("The IModuleCatalog is required and cannot be null in order to initialize the modules.");
            }
            ConfigureModuleCatalog();

            Logger.Log("Creating the catalog for MEF.", Category.Debug, Priority.Low);
            AggregateCatalog = CreateAggregateCatalog();
            ConfigureAggregateCatalog();
            if (runWithDefaultConfiguration)
            {
                RegisterDefaultTypesIfMissing();
            }

            Logger.Log("Creating the MEF container.", Category.Debug, Priority.Low);
            Container = CreateContainer();
            if (Container == null)
            {
                throw new InvalidOperationException("The CompositionContainer is required and cannot be null.");
            }
            ConfigureContainer();
            ConfigureServiceLocator();

            // Prism 5 also calls ConfigureRegionAdapterMappings, ConfigureDefaultRegionBehaviors
            // and RegisterFrameworkExceptionTypes before creating the shell, and this stub has
            // none of these steps.
            Logger.Log("Creating the shell.", Category.Debug, Priority.Low);
            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, Container.GetExportedValue<IRegionManager>());
                RegionManager.UpdateRegions();
                Logger.Log("Initializing the shell.", Category.Debug, Priority.Low);
                InitializeShell();
            }

            Logger.Log("Initializing the modules.", Category.Debug, Priority.Low);
            InitializeModules();
            Logger.Log("Bootstrapper sequence completed.", Category.Debug, Priority.Low);
        }

        /// <summary>
        /// Returns an EmptyLogger, so nothing is logged by default; Prism 5's Bootstrapper gives a
        /// TextLogger here.
        /// </summary>
        protected virtual ILoggerFacade CreateLogger()
        {
            return new EmptyLogger();
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        protected virtual void ConfigureModuleCatalog()
        {
        }

        protected virtual AggregateCatalog CreateAggregateCatalog()
        {
            return new AggregateCatalog();
        }

        protected virtual void ConfigureAggregateCatalog()
        {
        }

        /// <summary>Adds the default navigation content loader and journal unless a part already exports one.</summary>
        protected virtual void RegisterDefaultTypesIfMissing()
        {
            // Only these two defaults are added here, while Prism 5 adds every default Prism
            // service part that the catalog does not already export.
            AddIfMissing(typeof(IRegionNavigationContentLoader), typeof(DefaultRegionNavigationContentLoader));
            AddIfMissing(typeof(IRegionNavigationJournal), typeof(DefaultRegionNavigationJournal));
        }

        private void AddIfMissing(Type contractType, Type partType)
        {
            string contractName = AttributedModelServices.GetContractName(contractType);
            bool exported = AggregateCatalog.Parts.Any(p => p.ExportDefinitions.Any(e => e.ContractName == contractName));
            if (!exported)
            {
                AggregateCatalog.Catalogs.Add(new TypeCatalog(partType));
            }
        }

        protected virtual CompositionContainer CreateContainer()
        {
            return new CompositionContainer(AggregateCatalog, true);
        }

        /// <summary>Registers the services the bootstrapper provides.</summary>
        protected virtual void ConfigureContainer()
        {
            Container.ComposeExportedValue<ILoggerFacade>(Logger);
            Container.ComposeExportedValue<IModuleCatalog>(ModuleCatalog);
            Container.ComposeExportedValue<AggregateCatalog>(AggregateCatalog);
            Container.ComposeExportedValue<IServiceLocator>(new MefServiceLocatorAdapter(Container));
            // In Prism 5 the event aggregator, region manager and module manager come from default
            // MEF parts in the catalog, while this stub composes new instances of them directly.
            Container.ComposeExportedValue<IEventAggregator>(new EventAggregator());
            Container.ComposeExportedValue<IRegionManager>(new RegionManager());
            Container.ComposeExportedValue<IModuleManager>(new MefModuleManager(ModuleCatalog, AggregateCatalog, Container, Logger));
        }

        protected virtual void ConfigureServiceLocator()
        {
            IServiceLocator serviceLocator = Container.GetExportedValue<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual void InitializeModules()
        {
            Container.GetExportedValue<IModuleManager>().Run();
        }
    }

    /// <summary>IServiceLocator over a MEF container; a key is the MEF contract name.</summary>
    public class MefServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly CompositionContainer _container;

        public MefServiceLocatorAdapter(CompositionContainer compositionContainer)
        {
            _container = compositionContainer;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            List<Lazy<object, object>> exports = _container.GetExports(serviceType, null, key).ToList();
            if (exports.Count == 0)
            {
                throw new ActivationException(string.Format("No export of {0} (key \"{1}\").", serviceType.FullName, key));
            }
            return exports.Single().Value;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _container.GetExports(serviceType, null, null).Select(e => e.Value).ToList();
        }
    }

    [Export(typeof(IRegionNavigationContentLoader))]
    internal class DefaultRegionNavigationContentLoader : RegionNavigationContentLoader
    {
        [ImportingConstructor]
        public DefaultRegionNavigationContentLoader(IServiceLocator serviceLocator)
            : base(serviceLocator)
        {
        }
    }

    [Export(typeof(IRegionNavigationJournal))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class DefaultRegionNavigationJournal : RegionNavigationJournal
    {
    }
}
