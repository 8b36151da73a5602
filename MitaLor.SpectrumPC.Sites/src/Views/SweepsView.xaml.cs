namespace MitaLor.SpectrumPC.Sites.Views
{
    using System.Windows.Controls;
    using ActiproSoftware.Windows.Controls.Docking;
    using ActiproSoftware.Windows.Prism.Regions;
    using Microsoft.Practices.Prism.Commands;

    public partial class SweepsView : UserControl, IDockingWindowInitializer, IDockingWindowItemTypeProvider
    {
        public SweepsView()
        {
            this.InitializeComponent();
            // Created once here so a menu or toolbar binding always sees the same command
            // instance.
            this.ShowToolWindow = new DelegateCommand(this.OnShowToolWindow);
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
            dockingWindow.Name = "sweepView";
            dockingWindow.Title = "Sweeps";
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
            // Always a tool window, whatever the item, so the region adapter never hosts this view
            // as a document.
            return DockingWindowItemType.ToolWindow;
        }

        public DockingWindow DockingWindow
        {
            get;
            private set;
        }
    }
}
