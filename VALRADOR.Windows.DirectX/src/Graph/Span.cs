using System;

namespace VALRADOR.Windows.DirectX.Graph
{
    /// <summary>
    /// The visible range of one graph axis, kept as a center and a width, inside limits (Min, Max,
    /// MinWidth, MaxWidth). Any change of the visible range raises SpanChanged after it has been
    /// pulled inside the limits.
    /// </summary>
    public class Span : ICloneable
    {
        double center;
        double width;
        double min;
        double max;
        double minWidth;
        double maxWidth;

        public event SpanChangeEventHandler SpanChanged;

        /// <summary>
        /// Creates an empty span without limits
        /// </summary>
        public Span()
        {
            this.center = 0;
            this.width = 0;
            ResetLimits();
        }

        #region Properties

        /// <summary>
        /// Lower end of the visible range
        /// </summary>
        public double Start
        {
            get
            {
                return this.center - this.width / 2;
            }
        }

        /// <summary>
        /// Upper end of the visible range
        /// </summary>
        public double Stop
        {
            get
            {
                return this.center + this.width / 2;
            }
        }

        public double Center
        {
            get
            {
                return this.center;
            }
            set
            {
                SetSpan(value, this.width);
            }
        }

        public double Width
        {
            get
            {
                return this.width;
            }
            set
            {
                SetSpan(this.center, value);
            }
        }

        /// <summary>
        /// Lowest value the span may show
        /// </summary>
        public double Min
        {
            get
            {
                return this.min;
            }
        }

        /// <summary>
        /// Highest value the span may show
        /// </summary>
        public double Max
        {
            get
            {
                return this.max;
            }
        }

        public double MinWidth
        {
            get
            {
                return this.minWidth;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the center and width of the visible range; the result is pulled inside the limits.
        /// </summary>
        public void SetSpan(double center, double width)
        {
            if (width < 0)
            {
                throw new ArgumentException("Width must be greater than or equal to zero");
            }
            if (Double.IsInfinity(center) || Double.IsInfinity(width) || Double.IsNaN(center) || Double.IsNaN(width))
            {
                throw new ArgumentException("value must be a finite number");
            }

            double oldCenter = this.center;
            double oldWidth = this.width;

            this.center = center;
            this.width = width;
            CheckAdjustLimits();

            OnSpanChanged(oldCenter, oldWidth);
        }

        /// <summary>
        /// Sets the limits; the visible range is pulled inside them.
        /// </summary>
        public void SetLimits(double min, double max, double minWidth, double maxWidth)
        {
            if (maxWidth < minWidth)
            {
                throw new ArgumentException("Maximum width less than minimum width");
            }
            if (max < min)
            {
                throw new ArgumentException("Maximum value is less than minimum value");
            }
            if (minWidth > max - min)
            {
                throw new ArgumentException("Impossible minimum width given minimum and maximum values");
            }

            double oldCenter = this.center;
            double oldWidth = this.width;

            this.min = min;
            this.max = max;
            this.minWidth = minWidth;
            this.maxWidth = maxWidth;
            CheckAdjustLimits();

            OnSpanChanged(oldCenter, oldWidth);
        }

        /// <summary>
        /// Removes all limits; the visible range stays as it is.
        /// </summary>
        public void ResetLimits()
        {
            this.min = Double.NegativeInfinity;
            this.max = Double.PositiveInfinity;
            this.minWidth = 0;
            this.maxWidth = Double.PositiveInfinity;
        }

        /// <summary>
        /// A copy of the range and limits, without the event handlers.
        /// </summary>
        public object Clone()
        {
            Span copy = (Span)MemberwiseClone();
            copy.SpanChanged = null;
            return copy;
        }

        /// <summary>
        /// Clamps the width first, then slides the center, as GraphSpan does.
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

            if (this.width > this.max - this.min)
            {
                this.width = this.max - this.min;
                this.center = (this.max + this.min) / 2;
            }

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
        /// Raises SpanChanged when the visible range differs from the old one.
        /// </summary>
        void OnSpanChanged(double oldCenter, double oldWidth)
        {
            SpanChangeEventHandler handler = SpanChanged;
            if (handler != null && (!oldCenter.Equals(this.center) || !oldWidth.Equals(this.width)))
            {
                handler(this, new SpanEventArgs());
            }
        }

        #endregion
    }
}
