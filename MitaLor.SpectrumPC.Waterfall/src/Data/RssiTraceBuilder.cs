using System;
using System.Linq;
using MitaLor.SpectrumPC.Waterfall.Models;
using VALRADOR.Data.Waterfall;

namespace MitaLor.SpectrumPC.Waterfall.Data
{
    /// <summary>
    /// Turns a waterfall into an RSSI trace: one sample per trace, at the trace's timestamp, whose
    /// level is the highest amplitude over a frequency band on the waterfall's own amplitude scale
    /// (byte * AmplitudeResolution + AmplitudeOffset, in dBm).
    /// </summary>
    public static class RssiTraceBuilder
    {
        /// <summary>
        /// Traces read per GetDataRegion call, so a long recording is not held in memory at once.
        /// </summary>
        private const int RowsPerRead = 256;

        /// <summary>
        /// Builds the RSSI trace over the band from startFrequency to stopFrequency (clipped to the
        /// recorded range; at least one bin). When no resolution is selected yet, the finest is
        /// selected, as the spectrogram does first. EndTime is the last sample's time plus
        /// TimeUnit, the mean time between traces, so that EndTime is after StartTime even for one
        /// trace and (EndTime - StartTime) / Samples.Length is TimeUnit.
        /// </summary>
        /// <returns>The trace, or null when the waterfall has no timed traces.</returns>
        public static RssiTrace Build(WaterfallDataSource waterfall, double startFrequency, double stopFrequency)
        {
            if (waterfall.SelectedResolutionIndex == -1)
            {
                waterfall.SelectedResolutionIndex = waterfall.Resolutions.IndexOf(waterfall.Resolutions.Min());
            }

            using (ITimestampReader timestamps = waterfall.CreateTimestampReader())
            {
                // Traces without a timestamp cannot be placed in time.
                int count = Math.Min(waterfall.Traces, timestamps.Count);
                if (count == 0)
                {
                    return null;
                }

                double resolution = waterfall.SelectedResolution;
                int startColumn = (int)Math.Floor((startFrequency - waterfall.StartFrequency) / resolution);
                int stopColumn = (int)Math.Ceiling((stopFrequency - waterfall.StartFrequency) / resolution);
                startColumn = Math.Max(0, Math.Min(startColumn, waterfall.Width - 1));
                stopColumn = Math.Max(startColumn + 1, Math.Min(stopColumn, waterfall.Width));

                RssiSample[] samples = new RssiSample[count];
                for (int row = 0; row < count; row += RowsPerRead)
                {
                    int rows = Math.Min(RowsPerRead, count - row);
                    // Indexed [row, column].
                    byte[,] data = waterfall.GetDataRegion(startColumn, row, stopColumn - startColumn, rows);
                    for (int r = 0; r < rows; r++)
                    {
                        byte peak = 0;
                        for (int c = 0; c < stopColumn - startColumn; c++)
                        {
                            peak = Math.Max(peak, data[r, c]);
                        }
                        samples[row + r] = new RssiSample(timestamps.ReadTime(row + r),
                            peak * waterfall.AmplitudeResolution + waterfall.AmplitudeOffset);
                    }
                }

                DateTime first = samples[0].Time;
                DateTime last = samples[count - 1].Time;
                TimeSpan timeUnit = count > 1 ? new TimeSpan((last - first).Ticks / (count - 1)) : TimeSpan.Zero;
                if (timeUnit <= TimeSpan.Zero)
                {
                    timeUnit = TimeSpan.FromSeconds(1);
                }

                return new RssiTrace
                {
                    StartTime = first,
                    EndTime = last + timeUnit,
                    TimeUnit = timeUnit,
                    Samples = samples
                };
            }
        }
    }
}
