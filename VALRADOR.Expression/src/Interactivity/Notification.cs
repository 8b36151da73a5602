namespace VALRADOR.Expression.Interactivity
{
    /// <summary>
    /// Defines a notification intended to inform the user.
    /// </summary>
    public class Notification : Interaction
    {
        /// <summary>
        /// Called by the view to acknowledge the notification.
        /// </summary>
        public void Acknowledge()
        {
            // A notification needs no answer, so acknowledging simply ends the interaction.
            Finish();
        }
    }
}
