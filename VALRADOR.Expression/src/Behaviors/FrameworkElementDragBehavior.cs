/*
 * Starts a WPF drag-and-drop move from an element whose DataContext implements IDragable. While
 * the element is loaded, a left press sets the pressed flag, captures the mouse and records the
 * pointer in screen coordinates. A later MouseMove that passes the system minimum drag distance
 * packs the DataContext under IDragable.DataType and calls DoDragDrop. Releasing the button clears
 * the flag and the capture.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace VALRADOR.Expression.Behaviors
{
    public class FrameworkElementDragBehavior: BehaviorBase<FrameworkElement>
    {
        /// <summary>
        /// Set on left button down and cleared on button up or when a drag starts (the drag loop
        /// consumes the button-up). MouseMove starts a drag only while it is set.
        /// </summary>
        private bool isMouseClicked;
        private Point initialMousePosition;

        protected override void Initialize()
        {
            base.Initialize();
            isMouseClicked = false;
            this.AssociatedObject.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.AssociatedObject_MouseLeftButtonDown);
            this.AssociatedObject.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(this.AssociatedObject_MouseLeftButtonUp);
            this.AssociatedObject.MouseMove += new MouseEventHandler(this.AssociatedObject_MouseMove);
        }

        protected override void Uninitialize()
        {
            base.Uninitialize();
            this.AssociatedObject.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(this.AssociatedObject_MouseLeftButtonDown);
            this.AssociatedObject.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(this.AssociatedObject_MouseLeftButtonUp);
            this.AssociatedObject.MouseMove -= new MouseEventHandler(this.AssociatedObject_MouseMove);
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.isMouseClicked = true;
            // Capture keeps MouseMove and the button-up arriving here even when the pointer leaves
            // the element during the press.
            this.AssociatedObject.CaptureMouse();
            // Start and current points are both converted to screen coordinates, so the distance
            // check compares positions in one frame of reference.
            this.initialMousePosition = this.AssociatedObject.PointToScreen(e.GetPosition(this.AssociatedObject));
        }

        private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.AssociatedObject.ReleaseMouseCapture();
            this.isMouseClicked = false;
        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            var position = this.AssociatedObject.PointToScreen(e.GetPosition(this.AssociatedObject));
            if (this.isMouseClicked && IsMovementBigEnough(this.initialMousePosition, position))
            {
                var dragable = this.AssociatedObject.DataContext as IDragable;
                // If the DataContext is not IDragable or AllowDrag is false, the pressed flag
                // stays set, so each further move checks again until the button is released.
                if (dragable != null && dragable.AllowDrag)
                {
                    var data = new DataObject();
                    data.SetData(dragable.DataType, this.AssociatedObject.DataContext);
                    this.isMouseClicked = false;
                    // Only Move is offered, so a drop target cannot get a copy effect from this
                    // source.
                    DragDrop.DoDragDrop(this.AssociatedObject, data, DragDropEffects.Move);
                }
            }
        }

        private static bool IsMovementBigEnough(Point initialMousePosition, Point currentPosition)
        {
            // Either axis alone is enough: with a minimum of 4, a move of 4 horizontally and 0
            // vertically starts a drag.
            return Math.Abs(currentPosition.X - initialMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                   Math.Abs(currentPosition.Y - initialMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
