using System;

namespace MitaLor.SpectrumPC.Waterfall.Models
{
    /// <summary>
    /// One point of an RSSI trace: the time of a waterfall trace and its level in dBm.
    /// </summary>
    public struct RssiSample
    {
        public RssiSample(DateTime time, double dB)
            : this()
        {
            Time = time;
            this.dB = dB;
        }

        /// <summary>
        /// Time of the trace.
        /// </summary>
        public DateTime Time { get; private set; }

        /// <summary>
        /// Level of the trace in dBm.
        /// </summary>
        public double dB { get; private set; }
    }
}
