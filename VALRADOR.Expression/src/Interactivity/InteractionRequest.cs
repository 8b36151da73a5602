using System;
using VALRADOR.Expression.Interactivity;

namespace VALRADOR.Expression.Interactivity
{
    /// <summary>
    /// Defines a request to perform user interaction within a view model and get some data back.
    /// You typically create and hold a reference to instances of the InteractionRequest within your
    /// view model class. It is not normally held as a property, but will be stored as a private field in the class.
    /// This allows you to hide it from other users of the view model classes to provide higher encapsulation.
    /// </summary>
    /// <typeparam name="T">Type that can be passed as a parameter for an instance of a InteractionRequest class.
    /// Must implement <see cref="IInteraction"/>.</typeparam>
    public class InteractionRequest<T> : IInteractionRequest
        where T : IInteraction
    {
        /// <summary>
        /// Raised when an interaction is requested.
        /// </summary>
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        /// <summary>
        /// Raises the Raised event.
        /// </summary>
        /// <param name="context">The context to use to configure the interaction.</param>
        public void Raise( T context )
        {
            // Passes a no-op callback, so the one-argument overload follows the same path as the
            // two-argument one.
            Raise( context, c => { } );
        }

        /// <summary>
        /// Raises the Raised event.
        /// </summary>
        /// <param name="interaction">The context to use to configure the interaction.</param>
        /// <param name="callback">An action to execute when the interaction has completed.</param>
        public void Raise( T interaction, Action<T> callback )
        {
            // Copies the event into a local so that a handler removed between the null test and
            // the call does not leave a null delegate to invoke.
            EventHandler<InteractionRequestedEventArgs> handler = Raised;
            if ( handler != null )
            {
                // Wraps the callback in a parameterless closure so the view can complete the
                // request without knowing T. With no subscriber, the callback is never invoked.
                handler( this, new InteractionRequestedEventArgs( interaction, () => callback( interaction ) ) );
            }
        }
    }
}
