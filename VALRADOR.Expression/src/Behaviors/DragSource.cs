using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;


namespace VALRADOR.Expression.Behaviors
{
    /// <summary>
    /// Represents a behavior to make a control a drag source.
    /// </summary>
    public class DragSource : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Stored in window coordinates so it compares with the positions taken in
        /// PreviewMouseMove.
        /// </summary>
        private Point dragStart;
        private object draggedObject;
        private bool dragging;

        /// <summary>
        /// Initializes a new instance of the <see cref="DragSource"/> class.
        /// </summary>
        public DragSource()
        {
            // Measured in device-independent units as a straight-line distance.
            DragStartDistance = 10;
            AllowMove = true;
            AllowCopy = true;
        }

        /// <summary>
        /// Gets or sets the drag start distance.
        /// </summary>
        /// <value>The drag start distance.</value>
        public int DragStartDistance { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether copying is allowed or not.
        /// </summary>
        /// <value><b>true</b> if copying is allowed; otherwise, <b>false</b>.</value>
        public bool AllowCopy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether moving is allowed or not.
        /// </summary>
        /// <value><b>true</b> if moving is allowed; otherwise, <b>false</b>.</value>
        public bool AllowMove { get; set; }

        /// <summary>
        /// Called when the behavior is attached.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove += AssociatedObject_PreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObject_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// Called when the behavior is detached.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseMove -= AssociatedObject_PreviewMouseMove;
            AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObject_PreviewMouseLeftButtonUp;
        }

        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition(Window.GetWindow((DependencyObject)sender));
            // Only an ItemsControl sets draggedObject. For any other element it stays null and
            // PreviewMouseMove never starts a drag.
            if (AssociatedObject is ItemsControl)
            {
                var itemsControl = (ItemsControl)AssociatedObject;
                var hit = itemsControl.InputHitTest(e.GetPosition(itemsControl));
                // ContainerFromElement maps the hit element, such as a TextBlock inside an item
                // template, to its item container. A press on empty space yields null and clears
                // any earlier item.
                var item = itemsControl.ContainerFromElement(hit as DependencyObject) as FrameworkElement;
                if (item != null)
                {
                    draggedObject = item.DataContext;
                }
                else
                {
                    draggedObject = null;
                }
            }
        }

        private void AssociatedObject_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (draggedObject == null)
            {
                return;
            }
            var position = e.GetPosition(Window.GetWindow((DependencyObject)sender));
            Vector delta = Point.Subtract(position, dragStart);
            // Uses Euclidean distance: a delta of (6, 8) has length 10 and starts a drag at the
            // default distance. The dragging flag keeps moves during the modal DoDragDrop loop
            // from starting a second drag.
            if ((!dragging) && (delta.Length >= DragStartDistance))
            {
                dragging = true;
                DragDropEffects dragEffects = DragDropEffects.None;
                if (AllowMove)
                {
                    dragEffects |= DragDropEffects.Move;
                }
                if (AllowCopy)
                {
                    dragEffects |= DragDropEffects.Copy;
                }

                // Stores the object under each interface it implements, so drop targets can ask
                // for it by interface. The DataObject constructor also stores it under its own
                // type.
                Type[] draggedTypes = draggedObject.GetType().GetInterfaces();
                var dragObject = new DataObject(draggedObject);
                // The "DragSource" format carries the originating element, so a drop target can
                // tell where the item came from.
                dragObject.SetData("DragSource", sender);
                foreach (var type in draggedTypes)
                {
                    dragObject.SetData(type, draggedObject);
                }
                var effect = DragDrop.DoDragDrop((DependencyObject)sender, dragObject, dragEffects);
                // After a Move drop, the item is removed from the source, and the target is
                // expected to add it. Items cannot be modified while ItemsSource is set, so the
                // item is removed from the source list in that case; a source that is no list
                // keeps it.
                if (((effect & DragDropEffects.Move) == DragDropEffects.Move) && (AssociatedObject is ItemsControl))
                {
                    var itemsControl = (ItemsControl)AssociatedObject;
                    if (itemsControl.ItemsSource == null)
                    {
                        itemsControl.Items.Remove(draggedObject);
                    }
                    else if (itemsControl.ItemsSource is IList)
                    {
                        ((IList)itemsControl.ItemsSource).Remove(draggedObject);
                    }
                }
                // Clears state after every drag, so the next press starts fresh.
                dragging = false;
                draggedObject = null;
            }
        }

        /// <summary>
        /// A press released without enough movement clears the item, so a later move without a
        /// press never drags it.
        /// </summary>
        private void AssociatedObject_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            dragging = false;
            draggedObject = null;
        }
    }
}
