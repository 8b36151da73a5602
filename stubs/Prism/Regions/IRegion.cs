// Stand-in for Prism 4's region interfaces (Microsoft.Practices.Prism.Regions), written from their
// callers in this repository: a region manager holds named regions; views are added to and removed
// from a region, and one or more of them are active.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Holds the regions of a window by name.
    /// </summary>
    public interface IRegionManager
    {
        /// <summary>
        /// The regions known to this manager.
        /// </summary>
        IRegionCollection Regions { get; }
    }

    /// <summary>
    /// The regions of a region manager.
    /// </summary>
    public interface IRegionCollection : IEnumerable<IRegion>
    {
        /// <summary>
        /// The region named <paramref name="regionName"/>; throws KeyNotFoundException when there is
        /// none.
        /// </summary>
        IRegion this[string regionName] { get; }

        /// <summary>
        /// Adds a region; its name must be unique.
        /// </summary>
        void Add(IRegion region);
    }

    /// <summary>
    /// A place in the window that shows the views added to it.
    /// </summary>
    public interface IRegion
    {
        /// <summary>
        /// The name the region is found by.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The views in the region, in the order they were added.
        /// </summary>
        IViewsCollection Views { get; }

        /// <summary>
        /// The views that are active.
        /// </summary>
        IViewsCollection ActiveViews { get; }

        /// <summary>
        /// The region manager that holds this region.
        /// </summary>
        IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Adds a view; a view can be in the region once.
        /// </summary>
        IRegionManager Add(object view);

        /// <summary>
        /// Removes a view of the region.
        /// </summary>
        void Remove(object view);

        /// <summary>
        /// Marks a view of the region active.
        /// </summary>
        void Activate(object view);

        /// <summary>
        /// Marks a view of the region inactive.
        /// </summary>
        void Deactivate(object view);
    }

    /// <summary>
    /// A read-only, observable list of views.
    /// </summary>
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        /// <summary>
        /// Whether <paramref name="value"/> is in the list.
        /// </summary>
        bool Contains(object value);
    }

    /// <summary>
    /// Something that works on a region once attached to it (for example, keeps the views'
    /// IsActive in step with the active views).
    /// </summary>
    public interface IRegionBehavior
    {
        /// <summary>
        /// The region the behavior works on.
        /// </summary>
        IRegion Region { get; set; }

        /// <summary>
        /// Starts the behavior on <see cref="Region"/>.
        /// </summary>
        void Attach();
    }

    /// <summary>
    /// Makes a region for a control and keeps the control in step with the region's views.
    /// </summary>
    public interface IRegionAdapter
    {
        /// <summary>
        /// Creates the region named <paramref name="regionName"/> for <paramref name="regionTarget"/>.
        /// </summary>
        IRegion Initialize(object regionTarget, string regionName);
    }
}
