/*
 * Shrinks every TextBlock inside the attached Grid by one shared factor so each fits its grid
 * cell, recomputed whenever the grid resizes. Initialize and Uninitialize add and remove the
 * SizeChanged handler, which runs CalculateFontSize. That method measures each TextBlock's text
 * with MeasureText at MaxFontSize and compares it with its cell's actual size minus its margin and
 * padding. The smallest ratio over all blocks becomes the scale. One ScaleTransform instance is
 * set as the LayoutTransform of all of them, so they render at the same scale.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Media;

namespace VALRADOR.Expression.Behaviors
{
    public class ScaleFontBehavior : BehaviorBase<Grid>
    {
        #region Private Members

        /// <summary>
        /// Shared by every TextBlock, so setting its ScaleX and ScaleY rescales all of them at
        /// once.
        /// </summary>
        private ScaleTransform transform = new ScaleTransform(1, 1);

        #endregion

        #region Public Members

        /// <summary>
        /// MaxFontSize dependency property
        /// </summary>
        public static readonly DependencyProperty MaxFontSizeProperty = DependencyProperty.Register("MaxFontSize", typeof(double), typeof(ScaleFontBehavior), new PropertyMetadata(20d));

        #endregion

        #region Public Properties

        /// <summary>
        /// MaxFontSize property.
        /// </summary>
        public double MaxFontSize
        {
            get { return (double)GetValue(MaxFontSizeProperty); }
            set { SetValue(MaxFontSizeProperty, value); }
        }
        #endregion

        #region Protected Members

        /// <summary>
        /// On initialization
        /// </summary>
        protected override void Initialize()
        {
            AssociatedObject.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
        }

        /// <summary>
        /// On uninitialization
        /// </summary>
        protected override void Uninitialize()
        {
            AssociatedObject.SizeChanged -= new SizeChangedEventHandler(OnSizeChanged);
        }

        #endregion

        #region Events

        /// <summary>
        /// Handle the OnSizeChanged event
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void OnSizeChanged(object o, EventArgs e)
        {
            CalculateFontSize();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Calulate the Font size to display
        /// </summary>
        private void CalculateFontSize()
        {
            var children = VisualHelper.FindVisualChildren<TextBlock>(AssociatedObject);

            // Starts at 1 and only shrinks, so text that already fits is never enlarged.
            double scale = 1;

            transform.ScaleX = 1;
            transform.ScaleY = 1;

            foreach (var child in children)
            {
                Size sz = MeasureText(child);

                // Margin and padding on both sides are subtracted from the cell size, leaving the
                // room available for the text.
                double sizeFiltersAbsoluteWidth = child.Margin.Left + child.Margin.Right + child.Padding.Left + child.Padding.Right;
                double sizeFiltersAbsoluteHeight = child.Margin.Top + child.Margin.Bottom + child.Padding.Top + child.Padding.Bottom;

                double desiredWidth = sz.Width;
                double desiredHeight = sz.Height;

                var col = this.AssociatedObject.ColumnDefinitions[Grid.GetColumn(child)];

                // An Auto column counts as unlimited width and never shrinks the text; other
                // columns use their rendered width.
                double columnWidth = col.Width == GridLength.Auto ? double.MaxValue : col.ActualWidth;

                double absoluteWidth = columnWidth - sizeFiltersAbsoluteWidth;

                if (absoluteWidth < desiredWidth)
                {
                    // A 200-wide column, 20 of margin and padding, and text measuring 360 at
                    // MaxFontSize give 180 / 360 = 0.5.
                    double scaleX = absoluteWidth / desiredWidth;
                    scale = Math.Min(scale, scaleX);
                }

                var row = this.AssociatedObject.RowDefinitions[Grid.GetRow(child)];

                // Auto rows are likewise treated as unlimited height.
                double rowHeight = row.Height == GridLength.Auto ? double.MaxValue : row.ActualHeight;

                double absoluteHeight = rowHeight - sizeFiltersAbsoluteHeight;

                if (absoluteHeight < desiredHeight)
                {
                    double scaleY = absoluteHeight / desiredHeight;
                    scale = Math.Min(scale, scaleY);
                }
            }

            // The floor also covers a cell smaller than its margins, where the ratio goes
            // negative: -10 / 100 gives -0.1, raised to 0.001, so the transform never reaches zero
            // or flips the text.
            if (scale < 0.001)
                scale = 0.001;

            transform.ScaleX = scale;
            transform.ScaleY = scale;
            foreach (var child in children)
            {
                child.LayoutTransform = transform;
            }
        }

        /// <summary>
        /// Measure the size of the text block using its formatting 
        /// with a pretty big font size.
        /// </summary>
        /// <param name="tb"></param>
        /// <returns></returns>
        private Size MeasureText(TextBlock tb)
        {
            // Measured at MaxFontSize in the block's own typeface, not at the block's current
            // FontSize; the brush has no effect on the size.
            FormattedText ft = new FormattedText
                (
                    tb.Text,
                    CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    new Typeface(tb.FontFamily,tb.FontStyle,tb.FontWeight,tb.FontStretch),
                    MaxFontSize,
                    Brushes.Black
                );

            return new Size(ft.Width, ft.Height);
        }
        #endregion
    }
}
