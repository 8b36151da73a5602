namespace MitaLor.SpectrumPC.Sites.Views
{
    using System.Windows.Controls;
    using ActiproSoftware.Windows.Controls.Docking;
    using ActiproSoftware.Windows.Prism.Regions;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.Commands;

    public partial class LocationsView : UserControl, IDockingWindowInitializer, IDockingWindowItemTypeProvider, IActiveAware
    {
        /// <summary>
        /// Backing field for IsActive, set by the region's active-aware behavior rather than by
        /// this view.
        /// </summary>
        private bool _IsActive;

        public LocationsView()
        {
            this.InitializeComponent();
            // Created once here so a menu or toolbar binding always sees the same command
            // instance.
            this.ShowToolWindow = new DelegateCommand(this.OnShowToolWindow);
        }

        /// <summary>
        /// Unity injects the view model through this setter during resolve; it only becomes the
        /// DataContext, so bindings see it and IsActive can forward to it.
        /// </summary>
        [Unity.Dependency]
        public LocationsViewModel ViewModel
        {
            set { this.DataContext = value; }
        }

        public DelegateCommand ShowToolWindow
        {
            get;
            private set;
        }

        private void OnShowToolWindow()
        {
            // Null until Initialize has run, so the command does nothing before the view is hosted
            // in a docking window.
            if (this.DockingWindow != null)
            {
                this.DockingWindow.Activate();
            }
        }

        public void Initialize(DockingWindow dockingWindow, object item)
        {
            this.DockingWindow = dockingWindow;
            // The name identifies this window to the dock site, so it must stay unique among the
            // module's tool windows.
            dockingWindow.Name = "locationsView";
            dockingWindow.Title = "Locations";
        }

        public void Open(DockingWindow dockingWindow, object item)
        {
            var dockSite = dockingWindow.DockSite;
            var toolWindow = dockingWindow as ToolWindow;

            if ((dockSite != null) && (toolWindow != null))
            {
                // Dock this tool window to the bottom of the existing dock targets, but only if there
                //  are existing tool windows already docked to the same DockSite.  Otherwise, the tool
                //  window may become the sole content of the window, causing it to show no header, and
                //  preventing the user from being able to dock it normally again
                if (dockSite.ToolWindows.Count > 0)
                {
                    toolWindow.Dock(dockSite.ToolWindows[0], Direction.Bottom);
                }
                else
                {
                    toolWindow.Dock(dockSite, System.Windows.Controls.Dock.Left);
                }
            }
        }

        public DockingWindowItemType GetDockingWindowItemType(object item)
        {
            return DockingWindowItemType.ToolWindow;
        }

        public DockingWindow DockingWindow
        {
            get;
            private set;
        }

        public bool IsActive
        {
            get
            {
                return this._IsActive;
            }
            set
            {
                this._IsActive = value;
                // Activation is forwarded to the view model only when it also implements
                // IActiveAware; otherwise only the local flag changes.
                IActiveAware viewModel = this.DataContext as IActiveAware;
                if (viewModel != null)
                {
                    viewModel.IsActive = value;
                }
                IsActiveChanged(this, System.EventArgs.Empty);
            }
        }
        /// <summary>
        /// Initialized with an empty handler so it can be raised without a null check.
        /// </summary>
        public event System.EventHandler IsActiveChanged = (o, p) => { };
    }
}
