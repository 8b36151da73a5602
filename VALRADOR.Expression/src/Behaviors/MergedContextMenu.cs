using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.Windows.Media;

namespace VALRADOR.Expression.Behaviors
{
    /// <summary>
    /// Interaction behavior to merge elements with a elements existing contenxt menu
    /// </summary>
    [ContentProperty("Items")]
    public class MergedContextMenu : Behavior<ItemsControl>
    {
        #region Properties

        /// <summary>
        /// Current visible content menu.
        /// </summary>
        private ContextMenu currentMenu;

        /// <summary>
        /// Gets or sets the Items collected on this ItemsControl element.
        /// </summary>
        public List<object> Items
        {
            // The entries added to any context menu found under the pointer; the same instances
            // are moved between menus.
            get;
            set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the MergeContextMenu class.
        /// </summary>
        public MergedContextMenu()
        {
            Items = new List<object>();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Attaches the event handlers to the required events.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.ContextMenuOpening += new ContextMenuEventHandler(AssociatedObject_ContextMenuOpening);
            AssociatedObject.ContextMenuClosing += new ContextMenuEventHandler(AssociatedObject_ContextMenuClosing);
        }

        /// <summary>
        /// Detach the event handlers from the  associated object.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.ContextMenuOpening -= new ContextMenuEventHandler(AssociatedObject_ContextMenuOpening);
            AssociatedObject.ContextMenuClosing -= new ContextMenuEventHandler(AssociatedObject_ContextMenuClosing);
        }
        #endregion

        #region Events

        /// <summary>
        /// Handles the assoicated object's contex menu opening event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The context menu event arguments.</param>
        private void AssociatedObject_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            //remove existing context menu
            if (currentMenu != null)
            {
                // Entries still left in a menu from an earlier opening are removed first, because
                // an element can sit in only one menu at a time.
                foreach (var i in Items)
                    currentMenu.Items.Remove(i);
                currentMenu = null;
            }

            var cm = GetContextMenu(e.OriginalSource as DependencyObject);
            if (cm != null)
            {
                // The Contains check stops an entry from being added twice when the menu already
                // holds it.
                foreach (var i in Items)
                    if (!cm.Items.Contains(i))
                        cm.Items.Add(i);

                currentMenu = cm;
            }
        }

        /// <summary>
        /// Hanldes the associated object's context menu close event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The context menu event arguments.</param>
        private void AssociatedObject_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            var cm = GetContextMenu(e.OriginalSource as DependencyObject);
            // The entries are removed only from the menu they were added to, which leaves other
            // menus untouched.
            if (cm == currentMenu && cm != null)
            {
                foreach (var i in Items)
                    currentMenu.Items.Remove(i);
                currentMenu = null;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Get the context menu associated to the given dependency object or
        /// the dependency object's parent object.
        /// </summary>
        /// <param name="obj">The dependency object.</param>
        /// <returns>Returns a ContextMenu object associated to the given dependency object or
        /// the dependency object's parent object.</returns>
        private ContextMenu GetContextMenu(DependencyObject obj)
        {
            DependencyObject d = obj;
            ContextMenu menu = null;
            // The search walks up the visual tree and stops at the nearest element that has a
            // ContextMenu; the result is null if none is found.
            while (d != null)
            {
                if (d is FrameworkElement)
                    menu = (d as FrameworkElement).ContextMenu;
                else if (d is FrameworkContentElement)
                    menu = (d as FrameworkContentElement).ContextMenu;

                if (menu != null)
                    break;

                d = VisualTreeHelper.GetParent(d);
            }
            return menu;
        }

        /// <summary>
        /// Get the owner of the context menu to the given dependency object or
        /// the dependecy object's parent object.
        /// </summary>
        /// <param name="obj">The dependency object</param>
        /// <returns>Returns a DependencyObject which is the owner of a context menu 
        /// associated to the given dependency object or the dependency object's parent 
        /// object.</returns>
        private DependencyObject GetContextMenuOwner(DependencyObject obj)
        {
            // The walk matches GetContextMenu but returns the element that owns the menu; it
            // returns null if none is found.
            DependencyObject d = obj;
            ContextMenu menu = null;
            while (d != null)
            {
                if (d is FrameworkElement)
                    menu = (d as FrameworkElement).ContextMenu;
                else if (d is FrameworkContentElement)
                    menu = (d as FrameworkContentElement).ContextMenu;

                if (menu != null)
                    break;

                d = VisualTreeHelper.GetParent(d);
            }
            return d;
        }

        #endregion
    }
}
