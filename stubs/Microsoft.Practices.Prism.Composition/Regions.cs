// Stands in for Prism 5 regions (Microsoft.Practices.Prism.Regions, Composition assembly); written from its callers.
// Nothing here touches a WPF type, so regions and navigation also run without a UI; the WPF
// host side (attached properties, ContentControl hosts) is in RegionHosts.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>A read-only, observable list of views.</summary>
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
    }

    internal class ViewsCollection : IViewsCollection
    {
        /// <summary>
        /// Views stay in insertion order in this stub, while Prism's views collection sorts them by
        /// the ViewSortHint attribute on each view.
        /// </summary>
        private readonly List<object> _items = new List<object>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal void Add(object item)
        {
            _items.Add(item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, _items.Count - 1));
        }

        internal bool Remove(object item)
        {
            int index = _items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            _items.RemoveAt(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        private void Raise(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public IEnumerator<object> GetEnumerator()
        {
            return _items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IRegion : INavigateAsync, INotifyPropertyChanged
    {
        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        string Name { get; set; }

        IRegionManager RegionManager { get; set; }

        IRegionNavigationService NavigationService { get; set; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);
    }

    /// <summary>
    /// Holds views and which of them are active. A deactivated view whose view or view model says
    /// KeepAlive false (IRegionMemberLifetime) leaves the region; IActiveAware views and view
    /// models are told when they become active or inactive.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ViewsCollection _views = new ViewsCollection();
        private readonly ViewsCollection _activeViews = new ViewsCollection();
        private string _name;
        private IRegionManager _regionManager;
        private IRegionNavigationService _navigationService;

        public event PropertyChangedEventHandler PropertyChanged;

        public IViewsCollection Views
        {
            get { return _views; }
        }

        public IViewsCollection ActiveViews
        {
            get { return _activeViews; }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != null && _name != value)
                {
                    throw new InvalidOperationException(string.Format("The region name is already set to {0}.", _name));
                }
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public IRegionManager RegionManager
        {
            get { return _regionManager; }
            set
            {
                _regionManager = value;
                OnPropertyChanged("RegionManager");
            }
        }

        /// <summary>
        /// Created on first use with the content loader and journal the service locator gives
        /// (the defaults when it has none).
        /// </summary>
        public IRegionNavigationService NavigationService
        {
            get
            {
                // Prism resolves IRegionNavigationService from ServiceLocator.Current at this
                // point, while this stub builds the service itself and also works when no location
                // provider is set.
                if (_navigationService == null)
                {
                    IServiceLocator locator = ServiceLocator.IsLocationProviderSet ? ServiceLocator.Current : null;
                    NavigationService = new RegionNavigationService(
                        locator,
                        TryResolve<IRegionNavigationContentLoader>(locator) ?? new RegionNavigationContentLoader(locator),
                        TryResolve<IRegionNavigationJournal>(locator) ?? new RegionNavigationJournal());
                }
                return _navigationService;
            }
            set
            {
                _navigationService = value;
                if (value != null)
                {
                    value.Region = this;
                }
            }
        }

        public IRegionManager Add(object view)
        {
            return Add(view, null);
        }

        /// <summary>
        /// The view name is ignored in this stub, whereas Prism keeps it so the view can later be
        /// found by name.
        /// </summary>
        public IRegionManager Add(object view, string viewName)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            if (_views.Contains(view))
            {
                throw new InvalidOperationException("The view is already in the region.");
            }
            _views.Add(view);
            return RegionManager;
        }

        public virtual void Remove(object view)
        {
            if (!_views.Contains(view))
            {
                throw new ArgumentException("The view is not in the region.", "view");
            }
            if (_activeViews.Remove(view))
            {
                ViewModelHelper.ForEach<IActiveAware>(view, a => a.IsActive = false);
            }
            _views.Remove(view);
        }

        public virtual void Activate(object view)
        {
            if (!_views.Contains(view))
            {
                throw new ArgumentException("The view is not in the region.", "view");
            }
            if (!_activeViews.Contains(view))
            {
                _activeViews.Add(view);
                ViewModelHelper.ForEach<IActiveAware>(view, a => a.IsActive = true);
            }
        }

        public virtual void Deactivate(object view)
        {
            if (!_activeViews.Remove(view))
            {
                return;
            }
            ViewModelHelper.ForEach<IActiveAware>(view, a => a.IsActive = false);
            // Only the IRegionMemberLifetime interface counts here, whereas Prism also honours the
            // RegionMemberLifetime attribute on the view or its view model.
            if (!ViewModelHelper.All<IRegionMemberLifetime>(view, l => l.KeepAlive) && _views.Contains(view))
            {
                Remove(view);
            }
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(target, navigationCallback, null);
        }

        public void RequestNavigate(Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            NavigationService.RequestNavigate(target, navigationCallback, navigationParameters);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static T TryResolve<T>(IServiceLocator locator) where T : class
        {
            if (locator == null)
            {
                return null;
            }
            try
            {
                return locator.GetInstance<T>();
            }
            catch (ActivationException)
            {
                return null;
            }
        }
    }

    /// <summary>At most one active view: activating one deactivates the others (ContentControl hosts).</summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (object active in ActiveViews.ToArray())
            {
                if (!ReferenceEquals(active, view))
                {
                    Deactivate(active);
                }
            }
            base.Activate(view);
        }
    }

    public interface IRegionCollection : IEnumerable<IRegion>, INotifyCollectionChanged
    {
        /// <summary>The region with the name; KeyNotFoundException when there is none.</summary>
        IRegion this[string regionName] { get; }

        void Add(IRegion region);

        bool Remove(string regionName);

        bool ContainsRegionWithName(string regionName);
    }

    internal class RegionCollection : IRegionCollection
    {
        private readonly IRegionManager _owner;
        private readonly List<IRegion> _regions = new List<IRegion>();

        public RegionCollection(IRegionManager owner)
        {
            _owner = owner;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public IRegion this[string regionName]
        {
            get
            {
                RegionUpdates.Raise();
                IRegion region = Find(regionName);
                if (region == null)
                {
                    throw new KeyNotFoundException(string.Format("The region manager does not contain the {0} region.", regionName));
                }
                return region;
            }
        }

        public void Add(IRegion region)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }
            if (region.Name == null)
            {
                throw new InvalidOperationException("The region has no name.");
            }
            if (Find(region.Name) != null)
            {
                throw new ArgumentException(string.Format("Region with name {0} already exists.", region.Name));
            }
            _regions.Add(region);
            region.RegionManager = _owner;
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, region, _regions.Count - 1));
        }

        public bool Remove(string regionName)
        {
            IRegion region = Find(regionName);
            if (region == null)
            {
                return false;
            }
            int index = _regions.IndexOf(region);
            _regions.RemoveAt(index);
            region.RegionManager = null;
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, region, index));
            return true;
        }

        public bool ContainsRegionWithName(string regionName)
        {
            RegionUpdates.Raise();
            return Find(regionName) != null;
        }

        private IRegion Find(string regionName)
        {
            return _regions.FirstOrDefault(r => r.Name == regionName);
        }

        private void Raise(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public IEnumerator<IRegion> GetEnumerator()
        {
            return _regions.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters);
    }

    /// <summary>
    /// Keeps the named regions of a window (or scope). The static members (RegionHosts.cs) attach
    /// a region name / region manager to WPF elements.
    /// </summary>
    public partial class RegionManager : IRegionManager
    {
        private readonly RegionCollection _regions;

        public RegionManager()
        {
            _regions = new RegionCollection(this);
        }

        public IRegionCollection Regions
        {
            get { return _regions; }
        }

        public void RequestNavigate(string regionName, string source)
        {
            RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), nr => { }, null);
        }

        public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters)
        {
            RequestNavigate(regionName, new Uri(target, UriKind.RelativeOrAbsolute), nr => { }, navigationParameters);
        }

        /// <summary>An unknown region name fails the navigation (Result false) instead of throwing.</summary>
        private void RequestNavigate(string regionName, Uri target, Action<NavigationResult> navigationCallback, NavigationParameters navigationParameters)
        {
            if (navigationCallback == null)
            {
                throw new ArgumentNullException("navigationCallback");
            }
            if (!Regions.ContainsRegionWithName(regionName))
            {
                navigationCallback(new NavigationResult(false));
                return;
            }
            Regions[regionName].RequestNavigate(target, navigationCallback, navigationParameters);
        }
    }

    /// <summary>
    /// Before a region is looked up by name, named hosts still waiting for their region get the
    /// chance to create it (e.g. a host inside a view whose Loaded handler navigates that region).
    /// The WPF side subscribes once a host exists, so without hosts nothing WPF runs.
    /// </summary>
    internal static class RegionUpdates
    {
        public static event Action Updating;

        public static void Raise()
        {
            Action handler = Updating;
            if (handler != null)
            {
                handler();
            }
        }
    }

    /// <summary>Applies an interface to a view and to its view model (its DataContext).</summary>
    internal static class ViewModelHelper
    {
        /// <summary>
        /// The view's DataContext, read by reflection so that this also runs where WPF is absent.
        /// </summary>
        public static object GetDataContext(object view)
        {
            if (view == null)
            {
                return null;
            }
            PropertyInfo property = view.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(p => p.Name == "DataContext" && p.GetIndexParameters().Length == 0);
            return property == null ? null : property.GetValue(view, null);
        }

        public static void ForEach<T>(object view, Action<T> action) where T : class
        {
            if (view is T)
            {
                action((T)view);
            }
            object dataContext = GetDataContext(view);
            if (dataContext is T && !ReferenceEquals(dataContext, view))
            {
                action((T)dataContext);
            }
        }

        /// <summary>True unless the view or its view model implements T and says no.</summary>
        public static bool All<T>(object view, Func<T, bool> predicate) where T : class
        {
            bool result = true;
            ForEach<T>(view, t => result = result && predicate(t));
            return result;
        }
    }
}
