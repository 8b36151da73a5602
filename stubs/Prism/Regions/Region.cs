// Stand-in for Prism 4's Region, SingleActiveRegion, AllActiveRegion and ViewsCollection
// (Microsoft.Practices.Prism.Regions), written from their callers in this repository.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// A region in which any number of views can be active.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ObservableCollection<object> views = new ObservableCollection<object>();
        private readonly ObservableCollection<object> activeViews = new ObservableCollection<object>();

        public Region()
        {
            Views = new ViewsCollection(views);
            ActiveViews = new ViewsCollection(activeViews);
        }

        public string Name { get; set; }

        public IViewsCollection Views { get; private set; }

        public IViewsCollection ActiveViews { get; private set; }

        public IRegionManager RegionManager { get; set; }

        public virtual IRegionManager Add(object view)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            if (views.Contains(view))
                throw new InvalidOperationException("The view is already in the region " + Name + ".");
            views.Add(view);
            return RegionManager;
        }

        /// <summary>
        /// Deactivates the view, then takes it out of the region.
        /// </summary>
        public virtual void Remove(object view)
        {
            if (!views.Contains(view))
                throw new ArgumentException("The view is not in the region " + Name + ".", "view");
            activeViews.Remove(view);
            views.Remove(view);
        }

        public virtual void Activate(object view)
        {
            if (!views.Contains(view))
                throw new ArgumentException("The view is not in the region " + Name + ".", "view");
            if (!activeViews.Contains(view))
                activeViews.Add(view);
        }

        public virtual void Deactivate(object view)
        {
            if (!views.Contains(view))
                throw new ArgumentException("The view is not in the region " + Name + ".", "view");
            activeViews.Remove(view);
        }
    }

    /// <summary>
    /// A region in which one view at a time is active (a content control, a dock site).
    /// </summary>
    public class SingleActiveRegion : Region
    {
        /// <summary>
        /// Deactivates the active view before activating <paramref name="view"/>.
        /// </summary>
        public override void Activate(object view)
        {
            object current = ActiveViews.FirstOrDefault();
            if (current != null && current != view)
                Deactivate(current);
            base.Activate(view);
        }
    }

    /// <summary>
    /// A region in which every view is active (an items control).
    /// </summary>
    public class AllActiveRegion : Region
    {
        public override IRegionManager Add(object view)
        {
            IRegionManager manager = base.Add(view);
            Activate(view);
            return manager;
        }

        public override void Deactivate(object view)
        {
            throw new InvalidOperationException("Views of an all-active region cannot be deactivated.");
        }
    }

    /// <summary>
    /// Read-only, observable view list of a region.
    /// </summary>
    public class ViewsCollection : ReadOnlyObservableCollection<object>, IViewsCollection
    {
        public ViewsCollection(ObservableCollection<object> list)
            : base(list)
        {
        }
    }
}
