using System;


namespace VALRADOR.Expression.Interactivity
{

    /// <summary>
    /// Represents the base class for interactions.
    /// </summary>
    public abstract class Interaction : IInteraction
    {

        /// <summary>
        /// Starts as a no-op handler so the field is never null and OnFinished can invoke it
        /// without a check. Removing subscribers never removes this initial no-op.
        /// </summary>
        private EventHandler finished = (c, e) => { };

        /// <summary>
        /// Occurs when the interaction is marked as finished using the <see cref="Finish"/> method.
        /// </summary>
        public event EventHandler Finished
        {
            add
            {
                EventHandler original;
                EventHandler computed;

                // Lock-free add: if another thread changed the field between the read and the
                // CompareExchange, the loop retries with the new value, so no concurrent
                // subscription is lost.
                do
                {
                    original = finished;
                    computed = (EventHandler)Delegate.Combine(original, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref finished, computed, original) != original);
            }
            remove
            {
                EventHandler original;
                EventHandler computed;

                // Same retry loop as add, so a concurrent add or remove is not overwritten.
                do
                {
                    original = finished;
                    computed = (EventHandler)Delegate.Remove(original, value);
                }
                while (System.Threading.Interlocked.CompareExchange(ref finished, computed, original) != original);
            }
        }

        /// <summary>
        /// Gets or sets the title of the interaction.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the content of the interaction.
        /// </summary>
        /// <value>The content.</value>
        public object Content { get; set; }

        /// <summary>
        /// Finishes the interaction.
        /// </summary>
        protected void Finish()
        {
            // Nothing prevents a second call; each call raises Finished again.
            OnFinished(EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the interaction is finished.
        /// </summary>
        protected virtual void OnFinished(EventArgs args)
        {
            finished(this, args);
        }
    }

    /// <summary>
    /// Represents the base class for choices.
    /// </summary>
    public abstract class Choice : Interaction
    {
        /// <summary>
        /// Gets a value indicating whether the choice was canceled or not.
        /// </summary>
        /// <value><b>true</b> if the value was canceled; otherwise, <b>false</b>.</value>
        public bool WasCanceled { get; private set; }

        /// <summary>
        /// Accepts the choice.
        /// </summary>
        public void Accept()
        {
            Finish();
        }

        /// <summary>
        /// Cancels the choice.
        /// </summary>
        public void Cancel()
        {
            WasCanceled = true;
            Finish();
        }
    }
}
