// Stand-in for the docking windows of the Actipro WPF docking suite (DockingWindow, ToolWindow,
// DocumentWindow in ActiproSoftware.Windows.Controls.Docking), written from their callers in this
// repository. A docking window is a plain content container with a title that belongs to a dock
// site: it can be opened, activated, floated in a window of its own, docked back and closed. A tool
// window docks to a side of the dock site or next to another tool window and, once closed, opens
// again where it was; a document window is a tab of the site's TabbedMdiHost.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Base of the windows hosted by a <see cref="DockSite"/>.
    /// </summary>
    public abstract class DockingWindow : HeaderedContentControl
    {
        /// <summary>
        /// The title shown in the window's header, tab or floating window.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(DockingWindow), new PropertyMetadata(null));

        /// <summary>
        /// Whether the user may close the window; null leaves it to the dock site, which allows it.
        /// </summary>
        public static readonly DependencyProperty CanCloseProperty =
            DependencyProperty.Register("CanClose", typeof(bool?), typeof(DockingWindow), new PropertyMetadata(null));

        // The header (the title of a tool window) above the content, which fills the rest.
        private static readonly ControlTemplate plainTemplate = CreatePlainTemplate();

        private Window floatingWindow;

        protected DockingWindow(DockSite dockSite)
        {
            if (dockSite == null)
                throw new ArgumentNullException("dockSite");
            DockSite = dockSite;
            Template = plainTemplate;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool? CanClose
        {
            get { return (bool?)GetValue(CanCloseProperty); }
            set { SetValue(CanCloseProperty, value); }
        }

        /// <summary>
        /// The dock site the window belongs to.
        /// </summary>
        public DockSite DockSite { get; private set; }

        /// <summary>
        /// Whether the window is shown (docked, a tab or floating).
        /// </summary>
        private bool IsOpen
        {
            get { return Parent != null; }
        }

        /// <summary>
        /// Whether the window is shown in a floating window of its own.
        /// </summary>
        private bool IsFloating
        {
            get { return floatingWindow != null; }
        }

        /// <summary>
        /// Shows the window at its place in the dock site if it is not shown.
        /// </summary>
        public void Open()
        {
            if (!IsOpen)
                PlaceInDockSite();
        }

        /// <summary>
        /// Opens the window if needed, brings it to the front, gives it the focus and makes it the
        /// dock site's active window.
        /// </summary>
        public void Activate()
        {
            Open();
            if (floatingWindow != null)
                floatingWindow.Activate();
            TabItem tab = Parent as TabItem;
            if (tab != null)
                tab.IsSelected = true;
            Focus();
            DockSite.OnWindowActivated(this);
        }

        /// <summary>
        /// Hides the window unless <see cref="CanClose"/> is false.
        /// </summary>
        public void Close()
        {
            if (CanClose == false || !IsOpen)
                return;
            Detach();
            DockSite.OnWindowClosed(this);
        }

        /// <summary>
        /// Moves the window out of the dock site into a floating window of its own.
        /// </summary>
        public void Float()
        {
            if (IsFloating)
                return;
            double width = ActualWidth > 0 ? ActualWidth : 400;
            double height = ActualHeight > 0 ? ActualHeight : 300;
            Detach();

            Window window = new Window { Width = width, Height = height, ShowInTaskbar = false, Content = this };
            window.SetBinding(Window.TitleProperty, new Binding("Title") { Source = this });
            window.Owner = Window.GetWindow(DockSite);
            window.Activated += delegate { DockSite.OnWindowActivated(this); };
            window.Closing += OnFloatingWindowClosing;
            floatingWindow = window;
            window.Show();
        }

        /// <summary>
        /// Puts a floating window back at its place in the dock site.
        /// </summary>
        public void Dock()
        {
            if (!IsFloating)
                return;
            Detach();
            PlaceInDockSite();
        }

        /// <summary>
        /// Shows the window at its place in the dock site; the window is not shown when called.
        /// </summary>
        protected abstract void PlaceInDockSite();

        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewGotKeyboardFocus(e);
            DockSite.OnWindowActivated(this);
        }

        private static ControlTemplate CreatePlainTemplate()
        {
            FrameworkElementFactory header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentSourceProperty, "Header");
            header.SetValue(System.Windows.Controls.DockPanel.DockProperty, System.Windows.Controls.Dock.Top);
            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(header);
            panel.AppendChild(content);
            ControlTemplate template = new ControlTemplate(typeof(DockingWindow)) { VisualTree = panel };
            template.Seal();
            return template;
        }

        /// <summary>
        /// Takes the window out of where it is shown.
        /// </summary>
        internal void Detach()
        {
            if (floatingWindow != null)
            {
                Window window = floatingWindow;
                floatingWindow = null;
                window.Closing -= OnFloatingWindowClosing;
                window.Content = null;
                window.Close();
            }

            Panel panel = Parent as Panel;
            if (panel != null)
            {
                panel.Children.Remove(this);
                DockSite.RemoveSideHostIfEmpty(panel);
            }

            TabItem tab = Parent as TabItem;
            if (tab != null)
            {
                tab.Content = null;
                ItemsControl host = ItemsControl.ItemsControlFromItemContainer(tab);
                if (host != null)
                    host.Items.Remove(tab);
            }
        }

        // Closing the floating window closes the docking window, when it may be closed.
        private void OnFloatingWindowClosing(object sender, CancelEventArgs e)
        {
            if (CanClose == false)
            {
                e.Cancel = true;
                return;
            }
            Window window = floatingWindow;
            floatingWindow = null;
            window.Closing -= OnFloatingWindowClosing;
            window.Content = null;
            DockSite.OnWindowClosed(this);
        }
    }

    /// <summary>
    /// A docking window docked to a side of the dock site or next to another tool window.
    /// </summary>
    public class ToolWindow : DockingWindow, IDockTarget
    {
        // Docks the window again where it was last docked.
        private Action lastPlace;

        public ToolWindow(DockSite dockSite)
            : base(dockSite)
        {
            SetBinding(HeaderProperty, new Binding("Title") { Source = this });
        }

        /// <summary>
        /// Docks the window to <paramref name="side"/> of <paramref name="dockSite"/>, below or beside
        /// the tool windows already there.
        /// </summary>
        public void Dock(DockSite dockSite, Dock side)
        {
            Detach();
            dockSite.GetSideHost(side).Children.Add(this);
            dockSite.RegisterToolWindow(this);
            lastPlace = () => Dock(dockSite, side);
        }

        /// <summary>
        /// Docks the window on the <paramref name="direction"/> side of <paramref name="target"/>: a
        /// dock site, or a tool window that it then shares a side panel with.
        /// </summary>
        public void Dock(IDockTarget target, Direction direction)
        {
            DockSite site = target as DockSite;
            ToolWindow other = target as ToolWindow;
            if (site == null && other != null && (other == this || other.Parent as Panel == null))
                site = other.DockSite;
            if (site != null)
            {
                Dock(site, ToDock(direction));
                return;
            }
            if (other == null)
                throw new ArgumentException("A tool window docks to a dock site or a tool window.", "target");

            Detach();
            Panel panel = (Panel)other.Parent;
            int index = panel.Children.IndexOf(other);
            if (direction == Direction.Bottom || direction == Direction.Right)
                index++;
            panel.Children.Insert(index, this);
            other.DockSite.RegisterToolWindow(this);
            lastPlace = () => Dock(other, direction);
        }

        protected override void PlaceInDockSite()
        {
            if (lastPlace != null)
                lastPlace();
            else
                Dock(DockSite, System.Windows.Controls.Dock.Right);
        }

        private static Dock ToDock(Direction direction)
        {
            switch (direction)
            {
                case Direction.Left:
                    return System.Windows.Controls.Dock.Left;
                case Direction.Top:
                    return System.Windows.Controls.Dock.Top;
                case Direction.Right:
                    return System.Windows.Controls.Dock.Right;
                default:
                    return System.Windows.Controls.Dock.Bottom;
            }
        }
    }

    /// <summary>
    /// A docking window shown as a tab of the dock site's TabbedMdiHost.
    /// </summary>
    public class DocumentWindow : DockingWindow
    {
        public DocumentWindow(DockSite dockSite)
            : base(dockSite)
        {
        }

        protected override void PlaceInDockSite()
        {
            TabItem tab = new TabItem { Content = this };
            tab.SetBinding(HeaderProperty, new Binding("Title") { Source = this });
            DockSite.GetMdiHost().Items.Add(tab);
        }
    }
}
