namespace MitaLor.SpectrumPC.Waterfall.Models
{
    /// <summary>
    /// A frequency range held by the view model, given as center and width in Hz. It is a struct,
    /// so two ranges with the same center and width are equal and a selection written back
    /// unchanged raises no property change. The default value is the empty range at 0 Hz.
    /// </summary>
    public struct FrequencyRange
    {
        private FrequencyRange(double center, double width)
            : this()
        {
            Center = center;
            Width = width;
        }

        /// <summary>
        /// Gets the center frequency of the range.
        /// </summary>
        public double Center { get; private set; }

        /// <summary>
        /// Gets the width of the range in Hz.
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// Gets the start frequency of the range.
        /// </summary>
        public double Start
        {
            get { return Center - Width / 2.0; }
        }

        /// <summary>
        /// Gets the stop frequency of the range.
        /// </summary>
        public double Stop
        {
            get { return Center + Width / 2.0; }
        }

        /// <summary>
        /// Constructs a range from its center and width.
        /// </summary>
        /// <param name="center">The center of the range.</param>
        /// <param name="width">The width of the range.</param>
        /// <returns>Constructed range.</returns>
        public static FrequencyRange FromCenterWidth(double center, double width)
        {
            return new FrequencyRange(center, width);
        }
    }
}
