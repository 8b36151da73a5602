// Stand-in for Prism 4's RegionAdapterBase<T>, ContentControlRegionAdapter and
// ItemsControlRegionAdapter (Microsoft.Practices.Prism.Regions), written from their callers in this
// repository. A ContentControl region shows its active view as the content (the first view added
// becomes active, and so does the first remaining one when the active view is
// removed); an ItemsControl region shows all its views as items.
using System;
using System.Linq;
using System.Windows.Controls;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Base of the region adapters for controls of type <typeparamref name="T"/>.
    /// </summary>
    public abstract class RegionAdapterBase<T> : IRegionAdapter where T : class
    {
        // The factory of the behaviors attached to every new region.
        private readonly IRegionBehaviorFactory regionBehaviorFactory;

        protected RegionAdapterBase(IRegionBehaviorFactory regionBehaviorFactory)
        {
            this.regionBehaviorFactory = regionBehaviorFactory;
        }

        /// <summary>
        /// Makes the region, attaches the behaviors and joins the region to the control.
        /// </summary>
        public IRegion Initialize(object regionTarget, string regionName)
        {
            T target = regionTarget as T;
            if (target == null)
                throw new InvalidOperationException(GetType().Name + " adapts only " + typeof(T).Name + ".");
            IRegion region = CreateRegion();
            region.Name = regionName;
            AttachBehaviors(region);
            Adapt(region, target);
            return region;
        }

        /// <summary>
        /// Attaches one behavior of every kind in the behavior factory.
        /// </summary>
        private void AttachBehaviors(IRegion region)
        {
            if (regionBehaviorFactory == null)
                return;
            foreach (string key in regionBehaviorFactory)
            {
                IRegionBehavior behavior = regionBehaviorFactory.CreateFromKey(key);
                behavior.Region = region;
                behavior.Attach();
            }
        }

        /// <summary>
        /// Keeps <paramref name="regionTarget"/> in step with the views of <paramref name="region"/>.
        /// </summary>
        protected abstract void Adapt(IRegion region, T regionTarget);

        /// <summary>
        /// A new, empty region of the kind this adapter serves.
        /// </summary>
        protected abstract IRegion CreateRegion();
    }

    /// <summary>
    /// Shows the active view of a single-active region as the content of a ContentControl.
    /// </summary>
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            if (regionTarget.Content != null)
                throw new InvalidOperationException("A ContentControl used as a region must have no content of its own.");

            region.ActiveViews.CollectionChanged += delegate
            {
                regionTarget.Content = region.ActiveViews.FirstOrDefault();
            };
            // With no active view (the first view added, or the active one removed), the first view
            // becomes active.
            region.Views.CollectionChanged += delegate
            {
                if (!region.ActiveViews.Any() && region.Views.Any())
                    region.Activate(region.Views.First());
            };
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }

    /// <summary>
    /// Shows the views of an all-active region as the items of an ItemsControl.
    /// </summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            if (regionTarget.Items.Count > 0 || regionTarget.ItemsSource != null)
                throw new InvalidOperationException("An ItemsControl used as a region must have no items of its own.");
            regionTarget.ItemsSource = region.Views;
        }

        protected override IRegion CreateRegion()
        {
            return new AllActiveRegion();
        }
    }
}
