// Stand-in for Prism 4's IRegionBehaviorFactory, RegionBehaviorFactory and RegionActiveAwareBehavior
// (Microsoft.Practices.Prism.Regions), written from their callers in this repository. The region
// adapters attach one behavior of every registered kind to each region they make; the bootstrapper
// registers the active-aware behavior, which sets IActiveAware.IsActive on the views of a region
// (and on their DataContext) as they become active or inactive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// The kinds of behavior that every new region gets, by key.
    /// </summary>
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        /// <summary>
        /// Registers <paramref name="behaviorType"/> under <paramref name="behaviorKey"/> unless the
        /// key is taken.
        /// </summary>
        void AddIfMissing(string behaviorKey, Type behaviorType);

        /// <summary>
        /// A new behavior of the kind registered under <paramref name="key"/>.
        /// </summary>
        IRegionBehavior CreateFromKey(string key);
    }

    /// <summary>
    /// Default <see cref="IRegionBehaviorFactory"/>.
    /// </summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly Dictionary<string, Type> behaviorTypes = new Dictionary<string, Type>();

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
                throw new ArgumentException(behaviorType.Name + " is not a region behavior.", "behaviorType");
            if (!behaviorTypes.ContainsKey(behaviorKey))
                behaviorTypes.Add(behaviorKey, behaviorType);
        }

        public IRegionBehavior CreateFromKey(string key)
        {
            return (IRegionBehavior)Activator.CreateInstance(behaviorTypes[key]);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return behaviorTypes.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Keeps IActiveAware.IsActive of the views (and of their DataContext) equal to whether they are
    /// among the region's active views.
    /// </summary>
    public class RegionActiveAwareBehavior : IRegionBehavior
    {
        /// <summary>
        /// The key the bootstrapper registers this behavior under.
        /// </summary>
        public const string BehaviorKey = "ActiveAware";

        public IRegion Region { get; set; }

        public void Attach()
        {
            Region.ActiveViews.CollectionChanged += OnActiveViewsChanged;
        }

        private void OnActiveViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (object item in e.OldItems)
                    SetIsActive(item, false);
            if (e.NewItems != null)
                foreach (object item in e.NewItems)
                    SetIsActive(item, true);
        }

        private static void SetIsActive(object item, bool value)
        {
            IActiveAware view = item as IActiveAware;
            if (view != null)
                view.IsActive = value;

            FrameworkElement element = item as FrameworkElement;
            IActiveAware dataContext = element == null ? null : element.DataContext as IActiveAware;
            if (dataContext != null && dataContext != view)
                dataContext.IsActive = value;
        }
    }
}
