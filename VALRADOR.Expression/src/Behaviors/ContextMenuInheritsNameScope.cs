using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace VALRADOR.Expression.Behaviors
{
    using System.Windows.Interactivity;

    /// <summary>
    /// the contect menu of a control is by default
    /// not part of its logical or visual tree
    /// this means that the name scope is different
    /// so to gain access to an object via x:Name reference
    /// we must adapt the menu to get its own name scope
    /// from its parent object
    /// </summary>
    public class ContextMenuInheritsNameScope
        : Behavior<ListBox>
    {
        /// <summary>
        /// handle the attached request
        /// this removes the inherited(own) name scope dictionary 
        /// and forces the use of its parents name scope instead
        /// </summary>
        protected override void OnAttached()
        {
            // Starts at the ListBox itself, so a name scope on it takes precedence over any
            // ancestor's.
            DependencyObject parent = AssociatedObject;

            // walk up the tree to find a name scope
            INameScope nameScopeFound = NameScope.GetNameScope( parent );
            while(nameScopeFound == null)
            {
                // Logical parents are followed because name scopes are set on logical roots such
                // as windows and user controls.
                parent = LogicalTreeHelper.GetParent( parent );
                if(parent == null)
                {
                    // Reaching the root without finding a scope leaves the context menu unchanged.
                    break;
                }

                nameScopeFound = NameScope.GetNameScope( parent );
            }

            if ( nameScopeFound != null )
            {
                // Sharing the scope lets names declared outside the menu resolve inside it.
                NameScope.SetNameScope( AssociatedObject.ContextMenu, nameScopeFound );
            }
        }

        /// <summary>
        /// clear the local name scope
        /// </summary>
        protected override void OnDetaching()
        {
            // Clears the value set on attach.
            NameScope.SetNameScope( AssociatedObject.ContextMenu, null );
        }
    }
}
