using System;

namespace VALRADOR.Data.Waterfall
{
    /// <summary>
    /// Indicates that a data file being loaded does not have the expected structure.
    /// </summary>
    public class WaterfallDataFileFormatException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaterfallDataFileFormatException"/> class.
        /// </summary>
        public WaterfallDataFileFormatException()
            : base("The spectrogram data file did not have the expected format.")
        {
        }
    }
}
