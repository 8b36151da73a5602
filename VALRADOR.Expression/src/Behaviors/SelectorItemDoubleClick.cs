using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Input;
using VALRADOR.Expression.Behaviors;

namespace VALRADOR.Expression.Behaviors
{
    /// <summary>
    /// a behavior to support the double click mouse event
    /// because this is considered a blendability issue for
    /// a listbox control
    /// this control is not concerned with whether the double
    /// click changes the selected value. in most cases the 
    /// double click will only happen after the user has already
    /// selected
    /// </summary>
    public class SelectorItemDoubleClick
        : Behavior<Selector>
    {
        /// <summary>
        /// a command property to support who the double kclick event
        /// </summary>
        public static DependencyProperty CommandProperty =
            DependencyProperty.Register( "Command", typeof( ICommand ), typeof( SelectorItemDoubleClick ) );

        /// <summary>
        /// get/set the command to trigger upon mouse double 
        /// click on a selector item
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue( CommandProperty ); }
            set { SetValue( CommandProperty, value ); }
        }

        /// <summary>
        /// handle the attached request
        /// registers for selection changes of the associated selector
        /// </summary>
        protected override void OnAttached()
        {
            // register for the events we are looking for
            this.AssociatedObject.SelectionChanged += this.AssociatedObject_SelectionChanged;
        }

        /// <summary>
        /// Detaches this instance from its associated object.
        /// </summary>
        protected override void OnDetaching()
        {
            // remove our attached events
            this.AssociatedObject.SelectionChanged -= this.AssociatedObject_SelectionChanged;
            // remove attached item if required
            if ( this.item != null )
            {
                // Releases the last tracked container so it stops reaching this behavior after
                // detach.
                this.item.MouseDoubleClick -= this.AssociatedItem_MouseDoubleClick;
            }
        }

        /// <summary>
        /// Handles the SelectionChanged event of the AssociatedObject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/>
        /// instance containing the event data.</param>
        private void AssociatedObject_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            // remove any old item
            if ( this.item != null )
            {
                // Only one container is ever subscribed. The previous one is released before the
                // new selection is tracked.
                this.item.MouseDoubleClick -= this.AssociatedItem_MouseDoubleClick;
            }
            // Null when the selected item has no generated container, such as a virtualized item
            // not yet realized. Double clicks are then ignored until the next selection change.
            this.item = AssociatedObject.ItemContainerGenerator.ContainerFromItem( AssociatedObject.SelectedItem ) as Control;

            // register for a double click for this control only
            if ( this.item != null )
            {
                this.item.MouseDoubleClick += this.AssociatedItem_MouseDoubleClick;
            }
        }

        /// <summary>
        /// The container currently subscribed for double clicks. Null when none is tracked.
        /// </summary>
        private Control item = null;


        /// <summary>
        /// Handles the MouseDoubleClick event of the AssociatedItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/>
        /// instance containing the event data.</param>
        private void AssociatedItem_MouseDoubleClick( object sender, MouseButtonEventArgs e )
        {
            // ensure that a command has been registered
            if ( this.Command != null )
            {
                // The command receives the data item recovered from the container, not the
                // container itself. CanExecute is not consulted before Execute.
                this.Command.Execute( this.AssociatedObject.ItemContainerGenerator.ItemFromContainer( this.item ) );
            }
        }
    }
}
