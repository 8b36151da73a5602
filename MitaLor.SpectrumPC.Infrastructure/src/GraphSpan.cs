namespace MitaLor.SpectrumPC.Infrastructure
{
    using System;

    /// <summary>
    /// Maintains the span over which some graphics need to be performed.
    /// Supplied as part of the infrastructure project
    /// to avoid having to reference the main business
    /// logic project. Rectangles are too simple for our needs.
    /// </summary>
    /// <remarks>
    /// Range points are guaranteed to never be infite or NaN.
    /// </remarks>
    public sealed class GraphSpan
    {
        /// <summary>
        /// The span is stored as center and width; Start and Stop are derived from these on every
        /// read.
        /// </summary>
        double center;
        double width;
        double min;
        double max;
        double minWidth;
        double maxWidth;

        /// <summary>
        /// Creates an empty graph span
        /// </summary>
        public GraphSpan()
        {
            // With no limits, any finite center and non-negative width is accepted until SetLimits
            // narrows them.
            this.minWidth = 0;
            this.maxWidth = Double.PositiveInfinity;
            this.min = Double.NegativeInfinity;
            this.max = Double.PositiveInfinity;
            this.center = 0;
            this.width = 0;
        }

        /// <summary>
        /// Indicates the lower boundary of the graph span
        /// </summary>
        public double Start
        {
            get
            {
                // Decimal arithmetic reduces rounding error, e.g. center 0.3 and width 0.2 give
                // exactly 0.2. Decimal casts throw OverflowException for values beyond the decimal
                // range.
                return (double)((decimal)this.center - (decimal)this.width / 2);
            }
        }


        /// <summary>
        /// Indicates the upper bound of the graph span
        /// </summary>
        public double Stop
        {
            get
            {
                return (double)((decimal)this.center + (decimal)this.width / 2);
            }
        }

        /// <summary>
        /// Indicates the central value of the graph span
        /// </summary>
        public double Center
        {
            get
            {
                return this.center;
            }
        }

        /// <summary>
        /// Indicates the width of the graph span
        /// </summary>
        public double Width
        {
            get
            {
                return this.width;
            }
        }

        /// <summary>
        /// Indicates the minimum value the graph span may contain
        /// </summary>
        public double Min
        {
            get
            {
                return this.min;
            }
        }
        /// <summary>
        /// Indicates the maximum value the graph span may contain
        /// </summary>
        public double Max
        {
            get
            {
                return this.max;
            }
        }
        /// <summary>
        /// Indicates the minimum width the graph span may have.
        /// </summary>
        public double MinWidth
        {
            get
            {
                return this.minWidth;
            }
        }
        /// <summary>
        /// Indicates the maximum width a graph span may have.
        /// </summary>
        public double MaxWidth
        {
            get
            {
                return this.maxWidth;
            }
        }

        /// <summary>
        /// Set the limits of the possible encompassing min/max values
        /// on any boundary set in this instance.
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="minWidth"></param>
        /// <param name="maxWidth"></param>
        public void SetLimits(double minValue, double maxValue, double minWidth, double maxWidth)
        {
            // Validation happens before any field changes, so a rejected call leaves the span
            // untouched.
            if (maxWidth < minWidth)
            {
                throw new ArgumentException("Maximum width less than minimum width");
            }

            if (maxValue < minValue)
            {
                throw new ArgumentException("Maximum value is less than minimum value");
            }

            // A minimum width larger than the allowed range could never be satisfied.
            if (minWidth > maxValue - minValue)
            {
                throw new ArgumentException("Impossible minimum width given minimum and maximum values");
            }

            this.min = minValue;
            this.max = maxValue;
            this.minWidth = minWidth;
            this.maxWidth = maxWidth;

            // Existing center and width are pulled inside the new limits before listeners are
            // told.
            CheckAdjustLimits();

            // Only LimitsChanged is raised here, even when CheckAdjustLimits moved the span.
            OnLimitsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Order matters: clamp the width first, then shrink it to fit the range, then slide the
        /// center. Sliding only works once the width fits between min and max.
        /// </summary>
        void CheckAdjustLimits()
        {
            if (this.width < this.minWidth)
            {
                this.width = this.minWidth;
            }
            else if (this.width > this.maxWidth)
            {
                this.width = this.maxWidth;
            }

            // If the width is wider than the whole range, it becomes the range and is centred,
            // e.g. limits 0..100 with width 150 give width 100 and center 50.
            if (this.width > this.max - this.min)
            {
                this.width = this.max - this.min;
                this.center = (this.max + this.min) / 2;
            }


            // Shift the span back inside the limits without changing its width, e.g. limits
            // 0..100, center 10 and width 40 move to center 20.
            if (this.Start < this.min)
            {
                this.center += this.min - this.Start;
            }
            else if (this.Stop > this.max)
            {
                this.center -= this.Stop - this.max;
            }
        }

        /// <summary>
        /// Set the span boundaries to the given start and stop
        /// </summary>
        /// <param name="start"></param>
        /// <param name="stop"></param>
        public void SetStartStop(double start, double stop)
        {
            if (stop < start)
            {
                throw new ArgumentOutOfRangeException("Start value is less than stop value");
            }
            if (Double.IsInfinity(start) || Double.IsInfinity(stop))
            {
                throw new ArgumentException("value must be finite");
            }
            if (Double.IsNaN(start) || Double.IsNaN(stop))
            {
                throw new ArgumentException("value is not a number");
            }
            // The center and width are computed in decimal, e.g. start 1 and stop 3 give center 2
            // and width 2.
            SetCenterWidth((double)(((decimal)stop + (decimal)start) / 2), (double)((decimal)stop - (decimal)start));
        }

        /// <summary>
        /// Set the center and width of the span
        /// </summary>
        /// <param name="center"></param>
        /// <param name="width"></param>
        public void SetCenterWidth(double center, double width)
        {
            // Setting the same values is a no-op, so no SpanChanged event is raised.
            if (width.Equals(this.width) && center.Equals(this.center))
            {
                return;
            }
            if (width < 0)
            {
                throw new ArgumentException("Width must be greater than or equal to zero");
            }
            if (Double.IsInfinity(center) || Double.IsInfinity(width))
            {
                throw new ArgumentException("value must be finite");

            }
            if (Double.IsNaN(center) || Double.IsNaN(width))
            {
                throw new ArgumentException("Value is not a number");
            }

            // The new values are stored before clamping, so the span that results may differ from
            // the arguments.
            this.center = center;
            this.width = width;

            CheckAdjustLimits();
            // SpanChanged fires after clamping, so handlers see the final span.
            OnSpanChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Move the center of the span a specifed amount to the left
        /// </summary>
        /// <param name="amount"></param>
        public void MoveLeft(double amount)
        {
            // Panning keeps the width; near a limit CheckAdjustLimits may stop the span short of
            // the full amount.
            this.SetCenterWidth(this.Center - amount, this.Width);
        }

        /// <summary>
        /// Move the center of the span a specified amount to the right
        /// </summary>
        /// <param name="amount"></param>
        public void MoveRight(double amount)
        {
            this.SetCenterWidth(this.Center + amount, this.Width);
        }

        /// <summary>
        /// Narrow the span around the center for magnification
        /// by two times (default)
        /// </summary>
        public void ZoomIn()
        {
            this.ZoomIn(this.Center);
        }
        /// <summary>
        /// Narrow the span for the given zoom factor around the given center point
        /// by two times (default)
        /// </summary>
        /// <param name="focus"></param>
        public void ZoomIn(double focus)
        {
            this.ZoomIn(focus, 2.0);
        }
        /// <summary>
        /// Narrow the span for the given zoom factor around the given center point
        /// by the given amount
        /// </summary>
        /// <param name="focus"></param>
        /// <param name="factor"></param>
        public void ZoomIn(double focus, double factor)
        {
            // A factor of exactly 1 is allowed and leaves the width unchanged.
            if (factor < 1)
            {
                throw new ArgumentException("Zoom factor must be greater than 1");
            }

            // The focus becomes the new center, e.g. width 100 and factor 2 give width 50 centred
            // on the focus, then clamped to the limits.
            this.SetCenterWidth(focus, this.Width / factor);
        }

        /// <summary>
        /// Widen the span around the center for magnification
        /// by two times (default)
        /// </summary>
        public void ZoomOut()
        {
            this.ZoomOut(this.Center);
        }

        /// <summary>
        /// Widen the span for the given zoom factor around the given center point
        /// by two times (default)
        /// </summary>
        /// <param name="focus"></param>
        public void ZoomOut(double focus)
        {
            this.ZoomOut(focus, 2.0);
        }
        /// <summary>
        /// Widen the span for the given zoom factor around the given center point
        /// by the given amount
        /// </summary>
        /// <param name="focus"></param>
        /// <param name="factor"></param>
        public void ZoomOut(double focus, double factor)
        {
            if (factor < 1)
            {
                throw new ArgumentException("Zoom factor must be greater than 1");
            }

            // Width is multiplied, e.g. 50 becomes 100, and is capped at MaxWidth and the limit
            // range.
            this.SetCenterWidth(focus, this.Width * factor);
        }

        /// <summary>
        /// Indicates whether the given value is within the limits
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool LimitsContain(double value)
        {
            return value >= this.min && value <= this.max;
        }

        /// <summary>
        /// Indicates whether the given value is in the span
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SpanContains(double value)
        {
            return value >= this.Start && value <= this.Stop;
        }

        /// <summary>
        /// Event fired when a graphics rendering needs to be done for the
        /// span
        /// </summary>
        public event EventHandler SpanChanged;
        /// <summary>
        /// Event fired then the graph area has changed
        /// </summary>
        public event EventHandler LimitsChanged;

        /// <summary>
        /// Fires the SpanChanged event
        /// </summary>
        /// <param name="args"></param>
        void OnSpanChanged(EventArgs args)
        {
            EventHandler handler = SpanChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Fires the LimitsChanged event
        /// </summary>
        /// <param name="args"></param>
        void OnLimitsChanged(EventArgs args)
        {
            EventHandler handler = LimitsChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Clear all known limits from the graphic bounds
        /// </summary>
        public void ResetLimits()
        {
            // The span is left as it is; clearing limits can never push it out of range.
            this.minWidth = 0;
            this.maxWidth = Double.PositiveInfinity;
            this.min = Double.NegativeInfinity;
            this.max = Double.PositiveInfinity;

            OnLimitsChanged(EventArgs.Empty);
        }

       
    }
}
