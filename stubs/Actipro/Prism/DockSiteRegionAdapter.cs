// Stand-in for the Prism region adapter of the Actipro WPF docking suite (DockSiteRegionAdapter,
// IDockingWindowInitializer, IDockingWindowItemTypeProvider in ActiproSoftware.Windows.Prism.Regions),
// written from their callers in this repository. Each view added to the region gets a docking window
// in the dock site: the view says which kind (IDockingWindowItemTypeProvider; a document window
// otherwise), names and places it (IDockingWindowInitializer.Initialize, then Open); a window the view
// did not place opens at its default place, and a document window is activated. Removing the view
// from the region removes its window. The docking window activated in the site is the region's
// active view; a closed one is no longer active.
using System.Collections.Generic;
using System.Collections.Specialized;
using ActiproSoftware.Windows.Controls.Docking;
using Microsoft.Practices.Prism.Regions;

namespace ActiproSoftware.Windows.Prism.Regions
{
    /// <summary>
    /// Implemented by a view that sets up the docking window made for it.
    /// </summary>
    public interface IDockingWindowInitializer
    {
        /// <summary>
        /// Called first, with the new window holding <paramref name="item"/>: name and title it.
        /// </summary>
        void Initialize(DockingWindow dockingWindow, object item);

        /// <summary>
        /// Called next: open (dock) the window where the view wants it.
        /// </summary>
        void Open(DockingWindow dockingWindow, object item);
    }

    /// <summary>
    /// Implemented by a view that says which kind of docking window it wants.
    /// </summary>
    public interface IDockingWindowItemTypeProvider
    {
        DockingWindowItemType GetDockingWindowItemType(object item);
    }

    /// <summary>
    /// Region adapter that shows the views of a region in docking windows of a <see cref="DockSite"/>.
    /// </summary>
    public class DockSiteRegionAdapter : RegionAdapterBase<DockSite>
    {
        public DockSiteRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory)
            : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, DockSite regionTarget)
        {
            Dictionary<object, DockingWindow> windows = new Dictionary<object, DockingWindow>();

            region.Views.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (object view in e.OldItems)
                    {
                        DockingWindow window;
                        if (windows.TryGetValue(view, out window))
                        {
                            windows.Remove(view);
                            regionTarget.RemoveWindow(window);
                        }
                    }
                }
                if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (object view in e.NewItems)
                    {
                        DockingWindow window = CreateWindow(regionTarget, view);
                        // Known before it opens, so its activation reaches the region.
                        windows.Add(view, window);
                        OpenWindow(window, view);
                    }
                }
            };

            regionTarget.WindowActivated += (sender, e) =>
            {
                object view = FindView(windows, e.Window);
                if (view != null)
                    region.Activate(view);
            };
            regionTarget.WindowClosed += (sender, e) =>
            {
                object view = FindView(windows, e.Window);
                if (view != null && region.ActiveViews.Contains(view))
                    region.Deactivate(view);
            };
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }

        private static DockingWindow CreateWindow(DockSite dockSite, object view)
        {
            IDockingWindowItemTypeProvider typeProvider = view as IDockingWindowItemTypeProvider;
            DockingWindowItemType type = typeProvider != null
                ? typeProvider.GetDockingWindowItemType(view)
                : DockingWindowItemType.DocumentWindow;
            DockingWindow window = type == DockingWindowItemType.ToolWindow
                ? (DockingWindow)new ToolWindow(dockSite)
                : new DocumentWindow(dockSite);
            window.Content = view;

            IDockingWindowInitializer initializer = view as IDockingWindowInitializer;
            if (initializer != null)
                initializer.Initialize(window, view);
            return window;
        }

        private static void OpenWindow(DockingWindow window, object view)
        {
            IDockingWindowInitializer initializer = view as IDockingWindowInitializer;
            if (initializer != null)
                initializer.Open(window, view);
            window.Open();
            if (window is DocumentWindow)
                window.Activate();
        }

        private static object FindView(Dictionary<object, DockingWindow> windows, DockingWindow window)
        {
            foreach (KeyValuePair<object, DockingWindow> pair in windows)
                if (pair.Value == window)
                    return pair.Key;
            return null;
        }
    }
}
