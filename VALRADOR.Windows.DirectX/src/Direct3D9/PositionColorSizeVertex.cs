/*
 * Vertex layout for Direct3D9 points carrying a position, a per-point size and a packed diffuse
 * color.
 */
using System.Runtime.InteropServices;
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Direct3D9
{
    /// <summary>
    /// Sequential layout with Pack = 1 keeps the fields in the order the Format flags require, 20
    /// bytes per vertex.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PositionColorSizeVertex
    {
        public const VertexFormat Format = VertexFormat.Position | VertexFormat.PointSize | VertexFormat.Diffuse;
        public float x;
        public float y;
        public float z;
        public float PointSize;
        public uint Color;
    }
}
