/*
 * Makes the attached element a drop target that inserts dropped data into an ItemsControl's items,
 * or reorders them when the drag began on the same control. The enter, over and drop handlers each
 * call UpdateEffects, which checks CanAcceptData against the bound collection's item type and
 * picks Copy when either Ctrl key is down and Move otherwise. On drop, GetDragSource reads the
 * source element from the data's "DragSource" entry. A self-drop goes to DragSelf; otherwise the
 * item is fetched as GetItemType's type, cloned for Copy, and inserted at GetInsertionIndex. That
 * index comes from the item container under the pointer and which half of it the pointer is in,
 * along the host panel's orientation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace VALRADOR.Expression.Behaviors
{
    /// <summary>
    /// Attach to any FrameworkElement, but only an ItemsControl ever accepts data; every other
    /// element reports None.
    /// </summary>
    public class DragTarget : Behavior<FrameworkElement>
    {
        #region Constructor
        public DragTarget()
        {

        }
        #endregion

        #region Base class overrides
        protected override void OnAttached()
        {
            base.OnAttached();
            // Without AllowDrop, WPF raises none of the drag events below on this element, so the
            // handlers would never run.
            AssociatedObject.AllowDrop = true;
            AssociatedObject.DragEnter += new DragEventHandler(AssociatedObject_DragEnter);
            AssociatedObject.DragOver += new DragEventHandler(AssociatedObject_DragOver);
            AssociatedObject.DragLeave += new DragEventHandler(AssociatedObject_DragLeave);
            AssociatedObject.Drop += new DragEventHandler(AssociatedObject_DragDrop);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.AllowDrop = false;
            // A new delegate over the same instance method compares equal to the one added, so
            // these removals detach the handlers added in OnAttached.
            AssociatedObject.DragEnter -= new DragEventHandler(AssociatedObject_DragEnter);
            AssociatedObject.DragOver -= new DragEventHandler(AssociatedObject_DragOver);
            AssociatedObject.DragLeave -= new DragEventHandler(AssociatedObject_DragLeave);
            AssociatedObject.Drop -= new DragEventHandler(AssociatedObject_DragDrop);
        }
        #endregion

        #region Drag Target functions
        void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            // Recomputing on enter and on every DragOver lets the cursor switch between Move and
            // Copy as Ctrl is pressed or released mid-drag.
            UpdateEffects(e);
            // Marking the event handled keeps ancestor elements' drag handlers from overriding the
            // effects set here.
            e.Handled = true;
        }

        void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            UpdateEffects(e);
            e.Handled = true;
        }

        void AssociatedObject_DragDrop(object sender, DragEventArgs e)
        {
            // Effects are recomputed at drop time, so the Ctrl state at release decides Copy
            // versus Move.
            UpdateEffects(e);
            if (e.Effects != DragDropEffects.None)
            {
                // Null when the data has no "DragSource" entry; a null source fails both the self
                // test and the ItemsControl test, so the drop reports None.
                FrameworkElement source = GetDragSource(e);

                if (object.ReferenceEquals(AssociatedObject, source))
                {
                    DragSelf(e);
                    // A reorder within this control reports None to the drag initiator even though
                    // the item moved.
                    e.Effects = DragDropEffects.None;
                }
                //if the drag target is a ItemsControl
                else if (AssociatedObject is ItemsControl)
                {
                    if (source is ItemsControl)
                    {
                        ItemsControl itemsControl = (ItemsControl)AssociatedObject;

                        // For an unbound control the requested type is object; for a bound
                        // collection implementing ICollection<T> it is T.
                        object data = e.Data.GetData(
                            GetItemType(itemsControl));
                        int insertionIndex = GetInsertionIndex(e, itemsControl);

                        // Copy clones only ICloneable items; any other item is inserted as the
                        // same instance.
                        if (e.Effects == DragDropEffects.Copy && data is ICloneable)
                        {
                            data = (data as ICloneable).Clone();
                        }

                        // Data not offered in the requested type comes back null: nothing is
                        // inserted, and the source keeps its item.
                        if (data == null)
                        {
                            e.Effects = DragDropEffects.None;
                        }
                        //if the item's source is a list we have to insert the new item to this list.
                        else if (itemsControl.ItemsSource == null)
                        {
                            // An unbound control takes the item straight into Items; WPF rejects
                            // changes to Items while ItemsSource is set, so a bound control's list
                            // is changed instead.
                            itemsControl.Items.Insert(insertionIndex, data);
                        }
                        else
                        {
                            (itemsControl.ItemsSource as IList).Insert(insertionIndex, data);
                        }
                    }
                    else
                    {
                        e.Effects = DragDropEffects.None;
                    }
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            // Handled even when nothing was inserted, so ancestors never see this drop.
            e.Handled = true;
        }

        /// <summary>
        /// Moves the dragged item to the drop position within this control's own items; returns
        /// early if the element is not an ItemsControl or the data is not offered in the item type.
        /// </summary>
        private void DragSelf(DragEventArgs e)
        {
            if (!(AssociatedObject is ItemsControl))
                return;

            ItemsControl itemsControl = (ItemsControl)AssociatedObject;
            object dragData = e.Data.GetData(GetItemType(itemsControl));

            if (dragData == null)
                return;

            int ndx = GetInsertionIndex(e, itemsControl);

            // Position of the dragged item before the move, found through the item collection's
            // equality.
            int cur = itemsControl.Items.IndexOf(dragData);

            // The insertion index still counts the item in its old place, so moving it down lowers
            // the index by one: in [A,B,C,D], dropping A on C's lower half gives 3, then 2, and
            // the list becomes [B,C,A,D].
            if (ndx > cur) ndx--;
            // Dropping next to the item's own place is a no-op: A at 0 dropped on B's upper half
            // gives 1, lowered to 0, which equals its current index.
            if (cur == ndx) return;

            //if the item's source is a list we have to insert the new item to this list.
            if (itemsControl.ItemsSource == null)
            {
                itemsControl.Items.RemoveAt(cur);
                itemsControl.Items.Insert(ndx, dragData);
            }
            else
            {
                System.Collections.IEnumerable col = itemsControl.ItemsSource;

                Type type = col.GetType();
                // GetInterface finds the generic ICollection<T> by its metadata name, exposing T
                // without knowing the concrete collection type.
                Type gtype = type.GetInterface("ICollection`1");
                if (gtype != null)
                {

                    Type itemType = gtype.GetGenericArguments().First();
                    Type obType = typeof(ObservableCollection<>).MakeGenericType(new Type[] { itemType });

                    // ObservableCollection<T> and its subclasses get a single Move, which raises
                    // one move notification rather than a removal followed by an addition.
                    if (obType.IsAssignableFrom(type))
                    {
                        (type.GetMethod("Move")).Invoke(col, new object[] { cur, ndx });
                    }
                    else
                    {
                        (type.GetMethod("RemoveAt")).Invoke(col, new object[] { cur });
                        (type.GetMethod("Insert")).Invoke(col, new object[] { ndx, dragData });
                    }
                }
                else
                {
                    // A non-generic bound source is reordered only if it is an IList; otherwise
                    // nothing changes.
                    if (col is System.Collections.IList)
                    {
                        (col as System.Collections.IList).RemoveAt(cur);
                        (col as System.Collections.IList).Insert(ndx, dragData);
                    }
                }
            }
        }

        void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            // Handled so that leaving this element does not bubble to ancestors' DragLeave
            // handlers.
            e.Handled = true;
        }
        #endregion

        #region Helper functions

        /// <summary>
        /// Try to get the drag source element from the DragEventArgs 
        /// parameter.
        /// </summary>
        /// <param name="e">The DragEventArgs parameter</param>
        /// <returns>Returns null if it is not postible to get the source, or 
        /// the source of the drag operation casted to FrameworkElement</returns>
        FrameworkElement GetDragSource(DragEventArgs e)
        {
            FrameworkElement source = null;
            if (e.Data.GetDataPresent("DragSource"))
            {
                source = (FrameworkElement)e.Data.GetData("DragSource");
            }
            return source;
        }

        /// <summary>
        /// This function is called to update the drag and drop effects for the 
        /// current drop operation.
        /// </summary>
        /// <param name="e">The DragEventArgs parameter which should be update</param>
        void UpdateEffects(DragEventArgs e)
        {
            // Either Ctrl key counts; the key state is read from the keyboard rather than from the
            // event arguments.
            bool ctrl = (Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.Down ||
                (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.Down;

            if (CanAcceptData(e))
            {
                if (ctrl)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Checks if the current data can be passed from the drag source to the 
        /// drag target.
        /// </summary>
        /// <param name="e">The DragEventArgs parameter.</param>
        /// <returns></returns>
        private bool CanAcceptData(DragEventArgs e)
        {
            if (AssociatedObject is ItemsControl)
            {
                ItemsControl itemsControl = (ItemsControl)AssociatedObject;
                System.Collections.IEnumerable col = itemsControl.ItemsSource;
                // An unbound ItemsControl accepts data in any format.
                if (col == null)
                    return true;

                Type type = col.GetType();
                Type gtype = type.GetInterface("ICollection`1");
                if (gtype != null)
                {
                    // Bound to an ObservableCollection<string>, for example, the drop is accepted
                    // only if the data is offered as string.
                    return e.Data.GetDataPresent(gtype.GetGenericArguments().First());
                }
                else
                {
                    // A non-generic bound source accepts any data, provided the source is an
                    // IList.
                    return typeof(IList).IsAssignableFrom(type);
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get the item type of the collection bound by the given ItemsControl 
        /// element.
        /// </summary>
        /// <param name="c">The container which bounds the collection (ItemsSource</param>
        /// <returns>Returns the item type as a System.Type class instance</returns>
        private Type GetItemType(ItemsControl c)
        {
            IEnumerable col = c.ItemsSource;
            if (col == null)
                return typeof(object);

            Type type = col.GetType();

            Type gtype = type.GetInterface("ICollection`1");
            if (gtype != null)
            {
                return gtype.GetGenericArguments().First();
            }

            // A bound source with no generic ICollection<T> also falls back to object.
            return typeof(object);
        }

        #region Helper methods for getting the insertion index
        /// <summary>
        /// Get the index where the new item should be inserted into the item's source collection.
        /// </summary>
        /// <param name="e">The DragEventArgs parameter</param>
        /// <param name="c">The current ItemsControl element</param>
        /// <returns>Return the index where the new item should be inserted</returns>
        private static int GetInsertionIndex(DragEventArgs e, ItemsControl c)
        {
            int insertionIndex;
            // ContainerFromElement walks up from the element under the pointer to the item
            // container holding it; over empty space it is null, so the drop appends at
            // Items.Count.
            FrameworkElement itemContainer = (FrameworkElement)c.ContainerFromElement((DependencyObject)e.OriginalSource);
            if (itemContainer != null)
            {
                insertionIndex = c.ItemContainerGenerator.IndexFromContainer(itemContainer);

                if (!IsInFirstHalf(e, itemContainer))
                {
                    // Over item 2 with the pointer past its midpoint, the index becomes 3, placing
                    // the new item after it.
                    insertionIndex++;

                }
            }
            else
            {
                insertionIndex = c.Items.Count;
            }

            return insertionIndex;
        }

        private static bool IsInFirstHalf(DragEventArgs e, FrameworkElement container)
        {
            // Position relative to the container, whose top-left corner is the origin.
            Point pt = e.GetPosition(container);
            if (HasVerticalOrientation(container))
            {
                // In a 30-pixel-tall item, Y of 14 counts as the first half and Y of 15 as the
                // second.
                return pt.Y < container.ActualHeight / 2;
            }
            else
            {
                return pt.X < container.ActualWidth / 2;
            }
        }

        private static bool HasVerticalOrientation(FrameworkElement itemContainer)
        {
            // Defaults to vertical; only a horizontal StackPanel or WrapPanel as the container's
            // direct visual parent makes it horizontal.
            bool isVertical = true;

            if (itemContainer != null)
            {
                // The items host is taken to be the container's immediate visual parent; a parent
                // that is not a Panel leaves the default.
                Panel itemsHost = VisualTreeHelper.GetParent(itemContainer) as Panel;

                StackPanel sp;
                WrapPanel wp;

                if ((sp = itemsHost as StackPanel) != null)
                {
                    isVertical = sp.Orientation == Orientation.Vertical;
                }
                else if ((wp = itemsHost as WrapPanel) != null)
                {
                    isVertical = wp.Orientation == Orientation.Vertical;
                }
            }

            return isVertical;
        }
        #endregion
        #endregion
    }
}
