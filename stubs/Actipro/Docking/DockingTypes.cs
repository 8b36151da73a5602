// Stand-in for small types of the Actipro WPF docking suite (ActiproSoftware.Windows.Controls.Docking),
// written from their callers in this repository: the dock targets, the docking directions, the kinds
// of docking window and the event data of the dock site.
using System;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Something a tool window can be docked to: a dock site or another tool window.
    /// </summary>
    public interface IDockTarget
    {
    }

    /// <summary>
    /// Side of a dock target that a tool window is docked to.
    /// </summary>
    public enum Direction
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// The kind of docking window made for a view.
    /// </summary>
    public enum DockingWindowItemType
    {
        ToolWindow,
        DocumentWindow
    }

    /// <summary>
    /// Names the docking window that an event of the dock site is about.
    /// </summary>
    public class DockingWindowEventArgs : EventArgs
    {
        public DockingWindowEventArgs(DockingWindow window)
        {
            Window = window;
        }

        public DockingWindow Window { get; private set; }
    }
}
