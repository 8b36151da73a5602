using System;

namespace MitaLor.SpectrumPC.Waterfall.Models
{
    /// <summary>
    /// Encapsulates a trace for the view model.
    /// </summary>
    public class RssiTrace
    {
        public RssiTrace()
        {
        }

        /// <summary>
        /// Trace start time.
        /// </summary>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Trace end time.
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Time unit.
        /// </summary>
        public TimeSpan TimeUnit { get; set; }

        /// <summary>
        /// RSSI samples.
        /// </summary>
        public RssiSample[] Samples { get; set; }
    }
}
