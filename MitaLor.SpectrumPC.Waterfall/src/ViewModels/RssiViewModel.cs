using System;
using System.IO;
using MitaLor.SpectrumPC.Infrastructure.Views;
using MitaLor.SpectrumPC.Waterfall.Data;
using MitaLor.SpectrumPC.Waterfall.Models;
using VALRADOR.Data.Waterfall;

namespace MitaLor.SpectrumPC.Waterfall.ViewModels
{
    /// <summary>
    /// The RSSI plot of a waterfall: the RSSI trace over the selected frequency band, and the time
    /// of the plot's cursor.
    /// </summary>
    public class RssiViewModel : ViewModelBase
    {
        private WaterfallDataSource waterfall;
        private FrequencyRange frequencySelection;
        private RssiTrace rssiTrace;
        private DateTime timePosition;

        /// <summary>
        /// The waterfall the RSSI trace is computed from; null clears the trace. The cursor starts
        /// at the first trace.
        /// </summary>
        public WaterfallDataSource Waterfall
        {
            get { return waterfall; }
            set
            {
                waterfall = value;
                RaisePropertyChanged(() => Waterfall);
                UpdateRssiTrace();
                TimePosition = rssiTrace != null ? rssiTrace.StartTime : default(DateTime);
            }
        }

        /// <summary>
        /// The band the RSSI level is taken over; an empty selection (width 0) means the whole
        /// recorded range.
        /// </summary>
        public FrequencyRange FrequencySelection
        {
            get { return frequencySelection; }
            set
            {
                if (!frequencySelection.Equals(value))
                {
                    frequencySelection = value;
                    RaisePropertyChanged(() => FrequencySelection);
                    UpdateRssiTrace();
                }
            }
        }

        /// <summary>
        /// One sample per trace, sorted by time; null when there is no waterfall or its timestamps
        /// cannot be read.
        /// </summary>
        public RssiTrace RssiTrace
        {
            get { return rssiTrace; }
            private set
            {
                rssiTrace = value;
                RaisePropertyChanged(() => RssiTrace);
            }
        }

        /// <summary>
        /// The time at the plot's cursor. Setting the same time again raises nothing, so the cursor
        /// and this value do not keep updating each other.
        /// </summary>
        public DateTime TimePosition
        {
            get { return timePosition; }
            set
            {
                if (timePosition != value)
                {
                    timePosition = value;
                    RaisePropertyChanged(() => TimePosition);
                }
            }
        }

        /// <summary>
        /// The trace whose time is nearest to the given time (the earlier one of two equally near),
        /// or -1 when there is no RSSI trace.
        /// </summary>
        public int FindNearestTrace(DateTime time)
        {
            if (rssiTrace == null)
            {
                return -1;
            }

            RssiSample[] samples = rssiTrace.Samples;
            int low = 0;
            int high = samples.Length - 1;
            // Finds the first sample at or after the time.
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (samples[middle].Time < time)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle;
                }
            }

            if (low > 0 && time - samples[low - 1].Time <= (samples[low].Time - time).Duration())
            {
                return low - 1;
            }
            return low;
        }

        private void UpdateRssiTrace()
        {
            RssiTrace trace = null;
            if (waterfall != null)
            {
                double start = waterfall.StartFrequency;
                double stop = waterfall.StopFrequency;
                if (frequencySelection.Width > 0)
                {
                    start = frequencySelection.Start;
                    stop = frequencySelection.Stop;
                }

                try
                {
                    trace = RssiTraceBuilder.Build(waterfall, start, stop);
                }
                catch (IOException e)
                {
                    // A recording whose timestamp file is missing still opens, without RSSI.
                    System.Diagnostics.Trace.WriteLine(e.Message);
                }
                catch (FormatException e)
                {
                    System.Diagnostics.Trace.WriteLine(e.Message);
                }
            }
            RssiTrace = trace;
        }
    }
}
