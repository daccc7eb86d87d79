// Stands in for Prism 5's RegionManager attached properties and region adapters (Composition assembly); written from its callers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Microsoft.Practices.Prism.Regions
{
    public partial class RegionManager
    {
        /// <summary>Names the region an element hosts (XAML: prism:RegionManager.RegionName="Main").</summary>
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, (d, e) => RegionHosts.OnHostChanged(d)));

        /// <summary>The region manager of an element and everything below it.</summary>
        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, (d, e) => UpdateRegions()));

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            if (regionTarget == null)
            {
                throw new ArgumentNullException("regionTarget");
            }
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            if (regionTarget == null)
            {
                throw new ArgumentNullException("regionTarget");
            }
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            target.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        /// <summary>Creates the regions of named hosts that can now find their region manager.</summary>
        public static void UpdateRegions()
        {
            RegionHosts.CreatePendingRegions();
        }
    }

    /// <summary>
    /// Elements with a region name wait here until a region manager is found above them (when a
    /// manager is set, on UpdateRegions, or when the element is loaded); then their region is
    /// created, added to that manager and joined to the element: a ContentControl shows the one
    /// active view, an ItemsControl lists all views.
    /// </summary>
    internal static class RegionHosts
    {
        private static readonly List<WeakReference> Pending = new List<WeakReference>();
        private static readonly ConditionalWeakTable<DependencyObject, IRegion> Created = new ConditionalWeakTable<DependencyObject, IRegion>();

        public static void OnHostChanged(DependencyObject host)
        {
            IRegion existing;
            if (Created.TryGetValue(host, out existing))
            {
                return;
            }
            Pending.Add(new WeakReference(host));
            var element = host as FrameworkElement;
            if (element != null)
            {
                element.Loaded += (s, e) => TryCreate(element);
            }
            TryCreate(host);
        }

        public static void CreatePendingRegions()
        {
            foreach (WeakReference reference in Pending.ToList())
            {
                var host = reference.Target as DependencyObject;
                if (host == null)
                {
                    Pending.Remove(reference);
                }
                else
                {
                    TryCreate(host);
                }
            }
        }

        private static void TryCreate(DependencyObject host)
        {
            IRegion existing;
            string name = RegionManager.GetRegionName(host);
            if (string.IsNullOrEmpty(name) || Created.TryGetValue(host, out existing))
            {
                return;
            }
            IRegionManager manager = FindRegionManager(host);
            if (manager == null)
            {
                return;
            }
            IRegion region = CreateRegion(host);
            region.Name = name;
            manager.Regions.Add(region);
            Created.Add(host, region);
            Pending.RemoveAll(r => r.Target == host);
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            while (element != null)
            {
                IRegionManager manager = RegionManager.GetRegionManager(element);
                if (manager != null)
                {
                    return manager;
                }
                DependencyObject parent = LogicalTreeHelper.GetParent(element);
                if (parent == null && (element is Visual || element is System.Windows.Media.Media3D.Visual3D))
                {
                    parent = VisualTreeHelper.GetParent(element);
                }
                if (parent == null && element is FrameworkElement)
                {
                    parent = ((FrameworkElement)element).TemplatedParent;
                }
                element = parent;
            }
            return null;
        }

        private static IRegion CreateRegion(DependencyObject host)
        {
            var contentControl = host as ContentControl;
            if (contentControl != null)
            {
                var region = new SingleActiveRegion();
                region.ActiveViews.CollectionChanged += (s, e) => contentControl.Content = region.ActiveViews.FirstOrDefault();
                region.Views.CollectionChanged += (s, e) =>
                {
                    if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                    {
                        region.Activate(e.NewItems[0]);
                    }
                };
                return region;
            }
            var itemsControl = host as ItemsControl;
            if (itemsControl != null)
            {
                var region = new AllActiveRegion();
                itemsControl.ItemsSource = region.Views;
                return region;
            }
            throw new InvalidOperationException(string.Format("No region can be hosted by {0}.", host.GetType().Name));
        }
    }
}
