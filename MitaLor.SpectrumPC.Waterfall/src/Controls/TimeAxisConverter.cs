using System;

namespace MitaLor.SpectrumPC.Waterfall.Controls
{
    /// <summary>
    /// Helper class for converting between axis values and DateTimes, relative to a start offset and
    /// measured in a given time unit.
    /// </summary>
    public class TimeAxisConverter
    {
        private DateTime startOffset;
        private TimeSpan timeUnit;

        public TimeAxisConverter(DateTime startOffset, TimeSpan timeUnit)
        {
            this.startOffset = startOffset;
            this.timeUnit = timeUnit;
        }

        /// <summary>
        /// Time elapsed since startOffset, counted in time units; with a one-second unit, a time 90
        /// seconds after the offset gives 90.0. A zero time unit would divide by zero.
        /// </summary>
        public double GetAxisValue(DateTime time)
        {
            return (double) (time.Ticks - startOffset.Ticks)/timeUnit.Ticks;
        }

        /// <summary>
        /// Inverse of GetAxisValue, rounded to the nearest tick; 1.5 with a one-second unit gives
        /// startOffset plus 1.5 seconds.
        /// </summary>
        public DateTime GetDateTime(double axisValue)
        {
            return new DateTime(Convert.ToInt64(Math.Round(axisValue*timeUnit.Ticks + startOffset.Ticks)));
        }
    }
}
