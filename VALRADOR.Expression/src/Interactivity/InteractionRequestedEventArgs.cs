using System;
using VALRADOR.Expression.Interactivity;

namespace VALRADOR.Expression.Interactivity
{
    /// <summary>
    /// Provides additional content as well as the ability to execute an action once
    /// an interaction has been completed.
    /// </summary>
    public class InteractionRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InteractionRequestedEventArgs"/> class.
        /// </summary>
        /// <param name="interaction">Notification for the popup dialog to display.</param>
        /// <param name="callback">Action to execute when the user interaction has completed.</param>
        public InteractionRequestedEventArgs( IInteraction interaction, Action callback )
        {
            // Neither argument is checked. The callback is parameterless, so the view can complete
            // any interaction without knowing its concrete type.
            this.Interaction = interaction;
            Callback = callback;
        }

        /// <summary>
        /// Gets the notification.
        /// </summary>
        public IInteraction Interaction { get; private set; }

        /// <summary>
        /// Gets the callback to invoke when the interaction has completed.
        /// </summary>
        public Action Callback { get; private set; }
    }
}
