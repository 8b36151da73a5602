using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace VALRADOR.Expression.Behaviors
{
    /// <summary>
    /// provide with a collection of visual tree helper methods
    /// </summary>
    public static class VisualHelper
    {

        /// <summary>
        /// finds the children.
        /// </summary>
        /// <typeparam name="T">The generic type.</typeparam>
        /// <param name="obj">The object to search thr.</param>
        /// <returns></returns>
        public static List<T> FindVisualChildren<T>( DependencyObject obj )
            where T : DependencyObject
        {
            // no children
            List<T> children = new List<T>();

            // Searches visual children only. Content reachable only through the logical tree, such
            // as popup content, is not searched.
            int childrenCount = VisualTreeHelper.GetChildrenCount( obj );
            for ( int i = 0; i < childrenCount; i++ )
            {
                DependencyObject child = VisualTreeHelper.GetChild( obj, i );

                if ( child != null )
                { 
                    // add typed child to collection
                    // include type evaluation includes child class because of is
                    if ( child is T )
                    {
                        // Subclasses of T match too. The search continues below a match, so nested
                        // matches are returned as well, each parent before its descendants.
                        children.Add( (T)child );
                    }

                    // recur search children of child
                    children.AddRange( FindVisualChildren<T>( child ) );
                }
            }

            return children;
        }

        /// <summary>
        /// Walks visual parents starting from initial itself. Only an exact type match stops the
        /// walk, so subclasses of T are passed over. Returns null when no match is found.
        /// </summary>
        public static T FindUpVisualTree<T>( DependencyObject initial )
            where T : DependencyObject
        {
            DependencyObject current = initial;   // set current element to curret object

            // loop until you find an element of the right type , or 
            // run out of elements
            while ( current != null && current.GetType() != typeof( T ) )
            {
                current = VisualTreeHelper.GetParent( current );  // go to the parent of current visual object
            }

            return current as T;
        }
    }
}
