using System;

namespace VALRADOR.Data.Waterfall
{
    /// <summary>
    /// Exception that indicates that a spectrogram could not be loaded.
    /// </summary>
    public class WaterfallLoadException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaterfallLoadException"/> class.
        /// </summary>
        public WaterfallLoadException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaterfallLoadException"/> class.
        /// </summary>
        /// <param name="message">The exception's message.</param>
        public WaterfallLoadException(string message)
            : base(message)
        {
        }
    }
}
