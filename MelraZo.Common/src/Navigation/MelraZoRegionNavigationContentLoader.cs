/*
 * Chooses a content loader per region. Navigation in the region named Main goes to
 * MainRegionNavigationContentLoader, and navigation in every other region goes to
 * NormalRegionNavigationContentLoader. MEF exports it as the IRegionNavigationContentLoader with a
 * shared creation policy, so one instance and its two inner loaders serve all regions.
 */
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using MelraZo.Common.Common;
using MelraZo.Common.Navigation;

namespace MelraZo.Common.Navigation
{
    [Export(typeof(IRegionNavigationContentLoader))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MelraZoRegionNavigationContentLoader : MelraZoRegionNavigationContentLoaderBase, IRegionNavigationContentLoader
    {
        private IRegionNavigationContentLoader _mainRegionLoader;
        private IRegionNavigationContentLoader _normalRegionLoader;

        [ImportingConstructor]
        public MelraZoRegionNavigationContentLoader(IServiceLocator serviceLocator)
            : base(serviceLocator)
        {
            _mainRegionLoader = new MainRegionNavigationContentLoader(serviceLocator);
            _normalRegionLoader = new NormalRegionNavigationContentLoader(serviceLocator);
        }

        public object LoadContent(IRegion region, NavigationContext navigationContext)
        {
            // The comparison is ordinal and case-sensitive, so only a region named exactly Main
            // takes the first path.
            if (region.Name == "Main")
            {
                return _mainRegionLoader.LoadContent(region, navigationContext);
            }

            return _normalRegionLoader.LoadContent(region, navigationContext);
        }
    }
}
