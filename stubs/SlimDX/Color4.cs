// Stand-in for SlimDX's Color4 (SlimDX is not served): a colour as four floats from 0 to 1. Only
// what SpectrumPC's code calls.
namespace SlimDX {

    /// <summary>
    /// A colour with red, green, blue and alpha components from 0 to 1.
    /// </summary>
    public struct Color4 {
        private float Alpha;
        private float Red;
        private float Green;
        private float Blue;

        /// <summary>
        /// Creates the colour from a System.Drawing colour.
        /// </summary>
        public Color4(System.Drawing.Color color) {
            Alpha = color.A / 255f;
            Red = color.R / 255f;
            Green = color.G / 255f;
            Blue = color.B / 255f;
        }

        /// <summary>
        /// Packs the colour into 32-bit ARGB.
        /// </summary>
        internal int ToArgb() {
            return (toByte(Alpha) << 24) | (toByte(Red) << 16) | (toByte(Green) << 8) | toByte(Blue);
        }

        private static int toByte(float value) {
            return (int)System.Math.Round(System.Math.Max(0f, System.Math.Min(1f, value)) * 255f);
        }
    }
}
