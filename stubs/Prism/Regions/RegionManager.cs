// Stand-in for Prism 4's RegionManager (Microsoft.Practices.Prism.Regions), written from its callers
// in this repository. A control marks itself as a region in XAML with the attached property
// RegionName; the shell carries the region manager in the attached property RegionManager. When the
// regions are updated (after the shell is made, and on every lookup by name) each marked control
// below a window with a region manager gets a region from the adapter mapped to its type, and the
// region is added to that manager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Default <see cref="IRegionManager"/>, and the attached properties that declare regions.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        /// <summary>
        /// Attached property naming the region that the control hosts.
        /// </summary>
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager),
                new PropertyMetadata(null, OnRegionNameChanged));

        /// <summary>
        /// Attached property holding the region manager of a window (set on the shell).
        /// </summary>
        public static readonly DependencyProperty RegionManagerProperty =
            DependencyProperty.RegisterAttached("RegionManager", typeof(IRegionManager), typeof(RegionManager),
                new PropertyMetadata(null));

        // Controls named as regions whose region is not made yet.
        private static readonly List<DependencyObject> pendingRegionTargets = new List<DependencyObject>();

        private readonly RegionCollection regions;

        public RegionManager()
        {
            regions = new RegionCollection(this);
        }

        public IRegionCollection Regions
        {
            get { return regions; }
        }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            target.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        /// <summary>
        /// Makes the regions of every marked control that now has a region manager above it.
        /// </summary>
        public static void UpdateRegions()
        {
            foreach (DependencyObject target in pendingRegionTargets.ToArray())
            {
                IRegionManager manager = FindRegionManager(target);
                if (manager == null)
                    continue;
                pendingRegionTargets.Remove(target);

                RegionAdapterMappings mappings = ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
                IRegionAdapter adapter = mappings.GetMapping(target.GetType());
                IRegion region = adapter.Initialize(target, GetRegionName(target));
                manager.Regions.Add(region);
            }
        }

        private static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (!pendingRegionTargets.Contains(target))
                pendingRegionTargets.Add(target);
        }

        // The region manager set on the control or on the nearest element above it.
        private static IRegionManager FindRegionManager(DependencyObject target)
        {
            for (DependencyObject element = target; element != null; element = GetParent(element))
            {
                IRegionManager manager = GetRegionManager(element);
                if (manager != null)
                    return manager;
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(element);
            if (parent == null && (element is Visual || element is System.Windows.Media.Media3D.Visual3D))
                parent = VisualTreeHelper.GetParent(element);
            return parent;
        }

        /// <summary>
        /// The regions of one manager, by name.
        /// </summary>
        private class RegionCollection : IRegionCollection
        {
            private readonly RegionManager owner;
            private readonly Dictionary<string, IRegion> regionsByName = new Dictionary<string, IRegion>();

            public RegionCollection(RegionManager owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Updates the regions first, so a region declared in XAML is found by its name.
            /// </summary>
            public IRegion this[string regionName]
            {
                get
                {
                    UpdateRegions();
                    IRegion region;
                    if (!regionsByName.TryGetValue(regionName, out region))
                        throw new KeyNotFoundException("The region manager does not contain the region " + regionName + ".");
                    return region;
                }
            }

            public void Add(IRegion region)
            {
                if (region.Name == null)
                    throw new InvalidOperationException("A region added to a region manager needs a name.");
                if (regionsByName.ContainsKey(region.Name))
                    throw new ArgumentException("The region manager already contains the region " + region.Name + ".");
                regionsByName.Add(region.Name, region);
                region.RegionManager = owner;
            }

            public IEnumerator<IRegion> GetEnumerator()
            {
                UpdateRegions();
                return regionsByName.Values.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
