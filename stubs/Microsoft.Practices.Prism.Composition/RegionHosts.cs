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
    /// Elements with a region name are kept here. On UpdateRegions (also when a region manager is
    /// set, when a host is loaded, and before a region is looked up by name) each host looks for
    /// the region manager on itself or above it: a host that left the tree of its manager has its
    /// region removed from that manager, and a host that finds one gets its region (created on
    /// first need) added to it. A ContentControl shows the one active view.
    /// </summary>
    internal static class RegionHosts
    {
        private class HostEntry
        {
            public WeakReference Host;
            public IRegionManager Manager;
        }

        private static readonly List<HostEntry> Hosts = new List<HostEntry>();

        // The region lives as long as its host (it refers to the host, so it is not kept in Hosts).
        private static readonly ConditionalWeakTable<DependencyObject, IRegion> Regions = new ConditionalWeakTable<DependencyObject, IRegion>();
        private static bool _isSubscribed;
        private static bool _isUpdating;

        public static void OnHostChanged(DependencyObject host)
        {
            if (!_isSubscribed)
            {
                _isSubscribed = true;
                RegionUpdates.Updating += CreatePendingRegions;
            }
            if (Hosts.Any(e => e.Host.Target == host))
            {
                return;
            }
            Hosts.Add(new HostEntry { Host = new WeakReference(host) });
            var element = host as FrameworkElement;
            if (element != null)
            {
                element.Loaded += (s, e) => CreatePendingRegions();
            }
            CreatePendingRegions();
        }

        public static void CreatePendingRegions()
        {
            if (_isUpdating)
            {
                return;
            }
            _isUpdating = true;
            try
            {
                Hosts.RemoveAll(e => !e.Host.IsAlive);
                // Hosts of another thread (a lookup from a worker thread) wait for their own.
                var hosts = Hosts.Select(e => new { Entry = e, Host = e.Host.Target as DependencyObject })
                    .Where(h => h.Host != null && h.Host.CheckAccess())
                    .Select(h => new { h.Entry, h.Host, Manager = FindRegionManager(h.Host) })
                    .ToList();
                foreach (var h in hosts.Where(h => h.Entry.Manager != null && h.Entry.Manager != h.Manager))
                {
                    IRegionManager old = h.Entry.Manager;
                    IRegion region = Regions.GetValue(h.Host, CreateRegion);
                    h.Entry.Manager = null;
                    if (old.Regions.Any(r => ReferenceEquals(r, region)))
                    {
                        old.Regions.Remove(region.Name);
                    }
                }
                foreach (var h in hosts.Where(h => h.Entry.Manager == null && h.Manager != null))
                {
                    string name = RegionManager.GetRegionName(h.Host);
                    if (string.IsNullOrEmpty(name))
                    {
                        continue;
                    }
                    IRegion region = Regions.GetValue(h.Host, CreateRegion);
                    if (region.Name == null)
                    {
                        region.Name = name;
                    }
                    h.Entry.Manager = h.Manager;
                    h.Manager.Regions.Add(region);
                }
            }
            finally
            {
                _isUpdating = false;
            }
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
            throw new InvalidOperationException(string.Format("No region can be hosted by {0}.", host.GetType().Name));
        }
    }
}
