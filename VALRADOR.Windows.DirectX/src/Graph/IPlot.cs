using System;
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Graph
{
    // IPlot(For Functions) Interface.
    // Users of this interface must handle allocating and resetting the 
    // vertex buffers that use the vertex structures defined below upon 
    // OnDeviceInit() & OnDeviceLost() calls.
    public interface IPlot : IFunction
    {
        // Properties for drawing this plot
        bool Visible { get; }

        // Properties for Vertex definition
        int VertexSize { get; }
        /// <summary>
        /// VertexFormat and VertexSize must describe one layout. For example,
        /// PositionColorVertex.Format pairs with a size of 16 bytes.
        /// </summary>
        VertexFormat VertexFormat { get; }
        /// <summary>
        /// The plot owns this buffer. Read it only after AllocateD3DBuffer and before
        /// DestroyD3DBuffer.
        /// </summary>
        VertexBuffer VertexBuffer { get; }
        int NumLines { get; }

        // Whether this function should be plotted referenced to 
        // the secondary X Axis.
        bool UseXAxis2 { get; }

        // Whether this function should be plotted referenced to the
        // secondary Y Axis.
        bool UseYAxis2 { get; }

        // Whether points need to be computed.
        bool ComputePointsNeeded { get; set; }

        // Call to Allocate Direct3D9 Resources
        void AllocateD3DBuffer(Device d3dDevice);
        // Call to Destroy Direct3D9 Resources
        void DestroyD3DBuffer(Device d3dDevice);
        // Call after spans change, but before OnFrameRender()

        void ComputePoints(Span xSpan);
    }
}
