using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media.Effects;
using VALRADOR.Expression.Interactivity.Controls;

namespace VALRADOR.Expression.Interactivity
{
    /// <summary>
    /// This action pops a modal dialog that contains user content
    /// when a TriggeBase object receives a <see cref="InteractionRequestedEventArgs"/>
    /// through an action invoke with parameter userControl.
    /// </summary>
    public class ModalPopupAction : TriggerAction<FrameworkElement>
    {
        // bind the user control type and action
        // so that the control can be notified
        // of the interaction
        /// <summary>
        /// The interaction view.
        /// </summary>
        public static readonly DependencyProperty InteractionViewProperty = 
            DependencyProperty.Register( "InteractionView", typeof( UserControl ), typeof( ModalPopupAction ),
           new UIPropertyMetadata( null ) );


        /// <summary>
        /// Gets or sets the interaction view.
        /// </summary>
        /// <value>
        /// The interaction view.
        /// </value>
        public UserControl InteractionView
        {
            get
            {
                return (UserControl)GetValue( InteractionViewProperty );
            }
            set
            {
                SetValue( InteractionViewProperty, value );
            }
        }

        /// <summary>
        /// Invokes the action. Derived classes should override this method to define
        /// the behavior of the action.
        /// </summary>
        /// <param name="parameter">The value of this parameter is determined by the
        /// caller. It can be used in a derived class to define the actions execution logic.</param>
        protected override void Invoke( object parameter )
        {
            // cast the parameter to InteractionRequestedEventArgs
            InteractionRequestedEventArgs args = parameter as InteractionRequestedEventArgs;
            // Any other parameter is ignored, so the trigger must pass
            // InteractionRequestedEventArgs, as an event trigger on Raised does.
            if ( args == null )
            {
                return;
            }

            // provide the mechanism by which this dialog can find the control content
            // the callback must then be called so that we can unwind the process
            ModalPopupDialog dialog = new ModalPopupDialog();
            // The same view instance is reused on every invocation. It is detached after the
            // dialog closes because a UserControl can have only one logical parent.
            dialog.Content = this.InteractionView;
            // Bindings in the view resolve against the interaction.
            dialog.DataContext = args.Interaction;
            EventHandler onCloseRequested = null;
            onCloseRequested = ( o, e ) =>
            {
                // The callback runs inside the Finished handler, before ShowDialog returns and
                // before the cleanup below.
                dialog.Close();
                args.Callback();
            };

            // tie the close request event to the modal dialog not attached dataContext
            args.Interaction.Finished += onCloseRequested;
            // find the parent window for our associatedObject
            // a modal needs an owner
            DependencyObject parent = this.AssociatedObject;
            // Walks logical parents until a Window is found so the dialog gets an owner. With no
            // Window ancestor, the dialog is shown without one.
            while ( parent != null )
            {
                // test to see if the object is a window
                if ( parent is Window )
                {
                    break;
                }

                // not a window, move up to the parent
                parent = LogicalTreeHelper.GetParent( parent );
            }

            // find the root window
            if ( parent != null )
            {
                dialog.Owner = parent as Window;
            }

            // display the dialog as modal to the dialog
            dialog.ShowDialog();
            // clean up the memory
            dialog.Content = null;
            dialog.DataContext = null;
            // Unsubscribes so a later Finished on the same interaction does not close this dialog
            // again or repeat the callback.
            args.Interaction.Finished -= onCloseRequested;
        }
    }
}
