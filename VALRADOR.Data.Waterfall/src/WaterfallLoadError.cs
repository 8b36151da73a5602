using System;

namespace VALRADOR.Data.Waterfall
{
    /// <summary>
    /// Class that describes an error encountered while parsing the data files for a waterfall plot or spectrogram.
    /// </summary>
    public class WaterfallLoadError
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaterfallLoadError"/> class.
        /// </summary>
        /// <param name="fileName">
        /// Name of the file where the error was encountered.
        /// </param>
        /// <param name="exception">
        /// The exception that caused the error.
        /// </param>
        public WaterfallLoadError(string fileName, Exception exception)
        {
            // Both values are stored as given; neither is checked for null.
            this.Exception = exception;
            this.FileName = fileName;
        }

        /// <summary>
        /// Gets the name of the file where the error was encountered.
        /// </summary>
        public string FileName
        {
            // Set only by the constructor, so an error record never changes after creation.
            get; private set;
        }

        /// <summary>
        /// Gets the exception that caused the error.
        /// </summary>
        public Exception Exception
        {
            get; private set;
        }
    }
}
