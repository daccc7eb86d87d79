// Stand-in for Prism 4's UnityBootstrapper (Microsoft.Practices.Prism.UnityExtensions): makes the Unity
// container with Prism's services (event aggregator, region manager, service locator), the shell and its
// regions, then the modules.
namespace Microsoft.Practices.Prism.UnityExtensions
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Modularity;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.ServiceLocation;
    using Microsoft.Practices.Unity;

    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; protected set; }

        protected DependencyObject Shell { get; set; }

        /// <summary>
        /// Unlike Prism's Run, this one makes no logger or module catalog and configures no region
        /// adapter mappings or default region behaviors.
        /// </summary>
        public void Run()
        {
            this.Container = this.CreateContainer();
            this.ConfigureContainer();
            this.ConfigureServiceLocator();

            this.Shell = this.CreateShell();
            if (this.Shell != null)
            {
                RegionManager.SetRegionManager(this.Shell, this.Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                this.InitializeShell();
            }

            this.InitializeModules();
        }

        protected virtual IUnityContainer CreateContainer()
        {
            return new UnityContainer();
        }

        /// <summary>One event aggregator and one region manager for the whole application.</summary>
        protected virtual void ConfigureContainer()
        {
            // Prism also registers the module manager and catalog here; this stub does not, so
            // InitializeModules fails unless an override registers IModuleManager.
            this.Container.RegisterInstance<IEventAggregator>(new EventAggregator());
            this.Container.RegisterInstance<IRegionManager>(new RegionManager());
            this.Container.RegisterInstance<IServiceLocator>(new UnityServiceLocatorAdapter(this.Container));
        }

        protected virtual void ConfigureServiceLocator()
        {
            var locator = this.Container.Resolve<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        /// <summary>Runs the module manager the container holds.</summary>
        protected virtual void InitializeModules()
        {
            this.Container.Resolve<IModuleManager>().Run();
        }
    }

    /// <summary>The service locator over the Unity container.</summary>
    public class UnityServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly IUnityContainer container;

        public UnityServiceLocatorAdapter(IUnityContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return this.container.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return global::Unity.UnityContainerExtensions.ResolveAll(this.container, serviceType);
        }
    }
}
