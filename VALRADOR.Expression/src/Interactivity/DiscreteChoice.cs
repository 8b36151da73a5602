using System;
using System.Collections;


namespace VALRADOR.Expression.Interactivity
{

    /// <summary>
    /// Represents a discrete choice interaction.
    /// </summary>
    public class DiscreteChoice : Choice
    {

        /// <summary>
        /// Gets or sets the possible choices.
        /// </summary>
        /// <value>The choices.</value>
        public IEnumerable Choices { get; set; }

        /// <summary>
        /// Gets or sets the selected choice.
        /// </summary>
        /// <value>The selected.</value>
        public object Selected { get; set; }

        /// <summary>
        /// Occurs when the choice is finished.
        /// </summary>
        protected override void OnFinished(EventArgs args)
        {
            // Cancel sets WasCanceled before calling Finish, so Finished handlers of a canceled
            // choice see Selected as null. An accepted choice keeps its value.
            if (WasCanceled)
            {
                Selected = null;
            }

            base.OnFinished(args);
        }
    }
}
