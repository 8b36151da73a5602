/*
 * Vertex layout pairing a position with a surface normal, for lit geometry.
 */
using System.Runtime.InteropServices;
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Direct3D9
{
    /// <summary>
    /// Sequential layout with Pack = 1 keeps position before normal as Format expects, 24 bytes per
    /// vertex.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PositionNormalVertex
    {
        public const VertexFormat Format = VertexFormat.Position | VertexFormat.Normal;
        public float x;
        public float y;
        public float z;
        public float nx;
        public float ny;
        public float nz;
    }
}
