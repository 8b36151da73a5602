/*
 * Vertex layout pairing a position with a packed 32-bit diffuse color.
 */
using System.Runtime.InteropServices;
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Direct3D9
{
    /// <summary>
    /// Sequential layout with Pack = 1 matches the Format flags in order, 16 bytes per vertex.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PositionColorVertex
    {
        public const VertexFormat Format = VertexFormat.Position | VertexFormat.Diffuse;
        public float x;
        public float y;
        public float z;
        public uint Color;
    }
}
