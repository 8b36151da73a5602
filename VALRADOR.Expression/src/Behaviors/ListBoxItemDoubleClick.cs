/*
 * Runs a bound command when the selected ListBox item is double-clicked, and passes that item as
 * the parameter. On each selection change it moves its single MouseDoubleClick handler from the
 * previously hooked container to the container of the new SelectedItem, so at most one ListBoxItem
 * is hooked at a time. Detaching removes both the selection handler and the double-click handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace VALRADOR.Expression.Behaviors
{
    /// <summary>
    /// Behavior to continually change the currently selected ListBoxItem's command when 
    /// using a single ICommand object that takes the ListBoxItem's DataContext 
    /// as Command Parameter.
    /// 
    ///<!--     -->
    ///<!--     <ListBox ItemsSource="{Binding SomeData}">
    ///<!--           <i:Interaction.Behaviors> -->
    ///<!--               <behaviors:ListBoxItemDoubleClick Command="{Binding ItemDoubleClick}" /> -->
    ///<!--           </i:Interaction.Behaviors> -->
    ///<!--     </ListBox> -->
    ///<!--     -->
    /// </summary>
    public class ListBoxItemDoubleClick : Behavior<ListBox>
    {
        /// <summary>
        /// Container currently hooked for double-click; null when nothing is selected or the
        /// selected item has no generated container.
        /// </summary>
        private ListBoxItem item;

        #region declarations
        /// <summary>
        /// Command property
        /// </summary>
        public static DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ListBoxItemDoubleClick));
        #endregion

        #region constructors
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value>The command.</value>
        public ICommand Command { 
            get { return (ICommand)GetValue(CommandProperty); } 

            set { SetValue(CommandProperty, value); } 
        }

        #endregion

        #region public methods
        #endregion

        #region private methods
        protected override void OnAttached()
        {
            // Only subscribes; an item already selected at attach time gets hooked after the next
            // selection change.
            this.AssociatedObject.SelectionChanged += new SelectionChangedEventHandler(AssociatedObject_SelectionChanged);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.SelectionChanged -= new SelectionChangedEventHandler(AssociatedObject_SelectionChanged);

            if (item != null)
            {
                item.MouseDoubleClick -= new MouseButtonEventHandler(AssociatedItem_MouseDoubleClick);
            }
        }
        #endregion

        #region events
        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (item != null)
            {
                item.MouseDoubleClick -= new MouseButtonEventHandler(AssociatedItem_MouseDoubleClick);
            }

            // ContainerFromItem returns null when SelectedItem is null or its container is not
            // generated, for example a virtualized item scrolled out of view; nothing is hooked
            // then.
            item = this.AssociatedObject.ItemContainerGenerator.ContainerFromItem(this.AssociatedObject.SelectedItem) as ListBoxItem;

            if (item != null)
            {
                item.MouseDoubleClick += new MouseButtonEventHandler(AssociatedItem_MouseDoubleClick);
            }
        }

        void AssociatedItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (Command != null)
            {
                // The parameter is looked up from the hooked container, so it is the data object
                // behind the ListBoxItem that raised the double-click.
                Command.Execute(this.AssociatedObject.ItemContainerGenerator.ItemFromContainer(this.item));
            }
        }
        #endregion
    }
}
