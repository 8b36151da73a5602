using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace VALRADOR.Expression.Interactivity
{
    /// <summary>
    /// a trigger to indicate that a control
    /// has been double clicked
    /// </summary>
    public class DoubleClickTrigger
        : TriggerBase<UIElement>
    {
        /// <summary>
        /// Handles the preview mouse double click event.
        /// </summary>
        /// <param name="sender">The object that is invoking this method.</param>
        /// <param name="mouseEventArgs">The arguments associated with the event.</param>
        private void HandlePreviewMouseDown( object sender, MouseButtonEventArgs mouseEventArgs )
        {
            // PreviewMouseDown fires for every button, so the second press of a double click with
            // any button invokes the actions. The third press of a triple click has a count of 3
            // and does not.
            if ( mouseEventArgs.ClickCount == 2 )
            {
                InvokeActions( mouseEventArgs );
            }
        }

        /// <summary>
        /// Called after the trigger is attached to an AssociatedObject.
        /// </summary>
        protected override void OnAttached()
        {
            // ensure that any base methodology is observed
            base.OnAttached();
            // specify the new method to be invoked when the preview event occurs.
            this.AssociatedObject.PreviewMouseDown += new MouseButtonEventHandler( HandlePreviewMouseDown );
        }

        /// <summary>
        /// Unsubscribes so a detached trigger stops invoking actions.
        /// </summary>
        protected override void OnDetaching()
        {
            // remove the attached method
            base.OnDetaching();
            // stop listening for the preview event
            this.AssociatedObject.PreviewMouseDown -= new MouseButtonEventHandler( HandlePreviewMouseDown );
        }
    }
}
