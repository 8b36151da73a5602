// Stand-in for the DockSite of the Actipro WPF docking suite (ActiproSoftware.Windows.Controls.Docking),
// written from its callers in this repository. A plain DockPanel: the Workspace written in XAML fills
// the middle; tool windows docked to a side sit in a panel on that side, one below (or beside) the
// other; document windows are tabs of the workspace's TabbedMdiHost. It tells which docking window
// was activated or closed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// The area of the window that hosts docking windows.
    /// </summary>
    public class DockSite : DockPanel, IDockTarget
    {
        private readonly List<ToolWindow> toolWindows = new List<ToolWindow>();
        private readonly Dictionary<Dock, UniformGrid> sideHosts = new Dictionary<Dock, UniformGrid>();
        private DockingWindow activeWindow;

        public DockSite()
        {
            ToolWindows = toolWindows.AsReadOnly();
        }

        /// <summary>
        /// The tool windows that have been docked in this site and not removed, open or closed.
        /// </summary>
        public IList<ToolWindow> ToolWindows { get; private set; }

        /// <summary>
        /// Raised when a docking window of this site becomes the active one.
        /// </summary>
        public event EventHandler<DockingWindowEventArgs> WindowActivated;

        /// <summary>
        /// Raised when a docking window of this site is closed.
        /// </summary>
        public event EventHandler<DockingWindowEventArgs> WindowClosed;

        /// <summary>
        /// The panel holding the tool windows docked to <paramref name="side"/>, made on first use.
        /// </summary>
        internal Panel GetSideHost(Dock side)
        {
            UniformGrid host;
            if (!sideHosts.TryGetValue(side, out host))
            {
                bool vertical = side == Dock.Left || side == Dock.Right;
                host = vertical ? new UniformGrid { Columns = 1, Width = 250 } : new UniformGrid { Rows = 1, Height = 200 };
                SetDock(host, side);
                // Placed before the workspace, which as the last child fills what is left.
                Children.Insert(0, host);
                sideHosts.Add(side, host);
            }
            return host;
        }

        /// <summary>
        /// Takes away a side panel that no longer holds a tool window.
        /// </summary>
        internal void RemoveSideHostIfEmpty(Panel panel)
        {
            UniformGrid host = panel as UniformGrid;
            if (host == null || host.Children.Count > 0 || !sideHosts.ContainsValue(host))
                return;
            sideHosts.Remove(sideHosts.First(p => p.Value == host).Key);
            Children.Remove(host);
        }

        /// <summary>
        /// The TabbedMdiHost in the workspace; a workspace with one is added when the site has none.
        /// </summary>
        internal TabbedMdiHost GetMdiHost()
        {
            Workspace workspace = Children.OfType<Workspace>().FirstOrDefault();
            if (workspace == null)
            {
                workspace = new Workspace();
                Children.Add(workspace);
            }
            TabbedMdiHost host = workspace.Content as TabbedMdiHost;
            if (host == null)
            {
                host = new TabbedMdiHost();
                workspace.Content = host;
            }
            return host;
        }

        internal void RegisterToolWindow(ToolWindow window)
        {
            if (!toolWindows.Contains(window))
                toolWindows.Add(window);
        }

        /// <summary>
        /// Closes <paramref name="window"/> whatever its CanClose says and forgets it.
        /// </summary>
        internal void RemoveWindow(DockingWindow window)
        {
            window.Detach();
            toolWindows.Remove(window as ToolWindow);
            if (activeWindow == window)
                activeWindow = null;
            window.Content = null;
        }

        internal void OnWindowActivated(DockingWindow window)
        {
            if (activeWindow == window)
                return;
            activeWindow = window;
            EventHandler<DockingWindowEventArgs> handler = WindowActivated;
            if (handler != null)
                handler(this, new DockingWindowEventArgs(window));
        }

        internal void OnWindowClosed(DockingWindow window)
        {
            if (activeWindow == window)
                activeWindow = null;
            EventHandler<DockingWindowEventArgs> handler = WindowClosed;
            if (handler != null)
                handler(this, new DockingWindowEventArgs(window));
        }
    }

    /// <summary>
    /// The middle of the dock site; holds the TabbedMdiHost of the document windows.
    /// </summary>
    public class Workspace : ContentControl
    {
    }

    /// <summary>
    /// Shows the document windows as tabs; choosing a tab activates its window.
    /// </summary>
    public class TabbedMdiHost : TabControl
    {
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            TabItem tab = SelectedItem as TabItem;
            DockingWindow window = tab == null ? null : tab.Content as DockingWindow;
            if (window != null && window.DockSite != null)
                window.DockSite.OnWindowActivated(window);
        }
    }
}
