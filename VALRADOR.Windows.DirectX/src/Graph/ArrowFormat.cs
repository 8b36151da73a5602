using System.Drawing;

namespace VALRADOR.Windows.DirectX.Graph
{
    /// <summary>
    /// How a cursor's arrow is drawn, in pixels. A struct: change a copy and assign it back.
    /// </summary>
    public struct ArrowFormat
    {
        public Color Color;

        //
        // Thickness of the arms and the shaft
        public float Thickness;

        //
        // Half the width across the arms
        public float halfWidth;

        //
        // Height from the tip to the end of the shaft
        public float Height;

        /// <summary>
        /// Width across the arms, twice halfWidth.
        /// </summary>
        public float Width
        {
            get
            {
                return 2 * halfWidth;
            }
        }
    }
}
