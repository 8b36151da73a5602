/*
 * Runs a bound command with the data item under the pointer when the right mouse button is pressed
 * on a Selector. The element that was hit is mapped to its item container and then back to its
 * item. The command runs only when it is set and the click landed on an item.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace VALRADOR.Expression.Behaviors
{
    public class SelectorItemRightClick : Behavior<System.Windows.Controls.Primitives.Selector>
    {
        public static DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(SelectorItemRightClick));
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttached()
        {
            this.AssociatedObject.MouseRightButtonDown += AssociatedObject_MouseRightButtonDown;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.MouseRightButtonDown -= AssociatedObject_MouseRightButtonDown;
        }

        void AssociatedObject_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to the sender, which is the Selector itself, matching
            // the coordinates that InputHitTest on the Selector uses.
            var hit = this.AssociatedObject.InputHitTest(e.GetPosition(sender as IInputElement));
            // As DragSource does, the hit element is mapped to its item container; a click on
            // empty space has none.
            var container = this.AssociatedObject.ContainerFromElement(hit as DependencyObject);
            if (this.Command != null && container != null)
            {
                this.Command.Execute(this.AssociatedObject.ItemContainerGenerator.ItemFromContainer(container));
            }
        }
    }

}
