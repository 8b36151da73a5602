using System;


namespace VALRADOR.Expression.Interactivity
{

    /// <summary>
    /// Represents a continuous choice interaction.
    /// </summary>
    /// <typeparam name="T">The type of the choice.</typeparam>
    public class ContinuousChoice<T> : Choice
        where T : IComparable
    {
        /// <summary>
        /// Gets or sets the minimum choice value.
        /// </summary>
        /// <value>The minimum.</value>
        public T Minimum { get; set; }

        /// <summary>
        /// Gets or sets the maximum choice value.
        /// </summary>
        /// <value>The maximum.</value>
        public T Maximum { get; set; }

        /// <summary>
        /// Gets or sets the selected value.
        /// </summary>
        /// <value>The selected.</value>
        public T Selected { get; set; }

        /// <summary>
        /// Occurs when the choice is finished.
        /// </summary>
        protected override void OnFinished(EventArgs args)
        {
            if (WasCanceled)
            {
                // Canceling resets Selected to default(T), such as 0 for int or null for reference
                // types. A canceled result can then look like a real choice of 0, so check
                // WasCanceled.
                Selected = default(T);
            }

            base.OnFinished(args);
        }
    }
}
