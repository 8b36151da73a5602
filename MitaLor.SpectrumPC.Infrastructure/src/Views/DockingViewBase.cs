using System;
using System.Windows.Controls;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Prism.Regions;
using CommonServiceLocator;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC.Infrastructure.Views
{
    /// <summary>
    /// Base of the views shown in docking windows of "MainRegion". The region adapter hands the view
    /// its docking window, whose title follows the view model's Title; the region's active-aware
    /// behaviour sets IsActive, and the active view becomes the Window menu's ActiveWindow. When the
    /// docking window closes, Closed is raised and an IRemovable view model is removed.
    /// </summary>
    public class DockingViewBase : UserControl, IActiveAware, IDockingWindowInitializer
    {
        private bool isActive;

        public DockingViewBase()
        {
            // Floating or docking a window that is already so does nothing.
            this.Float = new DelegateCommand(() => this.DockingWindow.Float(), () => this.DockingWindow != null);
            this.Dock = new DelegateCommand(() => this.DockingWindow.Dock(), () => this.DockingWindow != null);
        }

        /// <summary>
        /// Moves the view's docking window into a floating window.
        /// </summary>
        public DelegateCommand Float { get; private set; }

        /// <summary>
        /// Docks the view's floating window back into the dock site.
        /// </summary>
        public DelegateCommand Dock { get; private set; }

        /// <summary>
        /// The docking window that shows the view; null until the region adapter has made it.
        /// </summary>
        public DockingWindow DockingWindow { get; private set; }

        /// <summary>
        /// Whether this is the active view of its region. Becoming active makes it the Window menu's
        /// ActiveWindow; the active view that becomes inactive stops being it.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                if (this.isActive == value)
                {
                    return;
                }
                this.isActive = value;

                IWindowMenu windowMenu = ServiceLocator.Current.GetInstance<IWindowMenu>();
                if (value)
                {
                    windowMenu.ActiveWindow = this;
                }
                else if (windowMenu.ActiveWindow == this)
                {
                    windowMenu.ActiveWindow = null;
                }

                EventHandler handler = this.IsActiveChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IsActiveChanged;

        /// <summary>
        /// Raised when the view's docking window has been closed.
        /// </summary>
        public event EventHandler Closed;

        #region IDockingWindowInitializer

        /// <summary>
        /// Keeps the docking window, binds its title to the view model's Title and watches for it
        /// to close.
        /// </summary>
        public virtual void Initialize(DockingWindow dockingWindow, object item)
        {
            this.DockingWindow = dockingWindow;
            dockingWindow.SetBinding(DockingWindow.TitleProperty, new Binding("DataContext.Title") { Source = this });
            dockingWindow.DockSite.WindowClosed += this.OnDockSiteWindowClosed;
            this.Float.RaiseCanExecuteChanged();
            this.Dock.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The window opens at the dock site's default place.
        /// </summary>
        public virtual void Open(DockingWindow dockingWindow, object item)
        {
        }

        #endregion

        private void OnDockSiteWindowClosed(object sender, DockingWindowEventArgs e)
        {
            if (e.Window != this.DockingWindow)
            {
                return;
            }
            this.DockingWindow.DockSite.WindowClosed -= this.OnDockSiteWindowClosed;

            EventHandler handler = this.Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            IRemovable removable = this.DataContext as IRemovable;
            if (removable != null)
            {
                removable.Remove();
            }
        }
    }
}
