using System;

namespace VALRADOR.Data.Waterfall
{
    /// <summary>
    /// Exception that indicates that a block is missing from its block source.
    /// </summary>
    internal class MissingBlockException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MissingBlockException"/> class.
        /// </summary>
        public MissingBlockException()
        {
        }
    }
}
