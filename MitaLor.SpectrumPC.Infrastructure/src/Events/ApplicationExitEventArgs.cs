using System;

namespace MitaLor.SpectrumPC.Infrastructure.Events
{
    /// <summary>
    /// This class is passed to the <see cref="ApplicationExitEvent"/> when an application closes.
    /// </summary>
    public class ApplicationExitEventArgs : EventArgs
    {
        /// <summary>
        /// Indicates if the close handler canceled the close of the window.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
