// Stand-in for SlimDX.Direct3D9's Device (SlimDX is not served): a plain device that draws nothing.
// It keeps what later calls read back (the transforms, the presentation size, the clear colour, which
// a captured back buffer is filled with) and answers every call with success. Only what
// SpectrumPC's code calls.
using System;
using System.Collections.Generic;

namespace SlimDX.Direct3D9 {

    /// <summary>
    /// A Direct3D 9 device.
    /// </summary>
    public class Device : IDisposable {
        private PresentParameters presentParameters;
        private readonly Dictionary<TransformState, Matrix> transforms = new Dictionary<TransformState, Matrix>();
        private Color4 clearColor;

        public Device(Direct3D direct3D, int adapter, DeviceType deviceType, IntPtr controlHandle,
            CreateFlags createFlags, params PresentParameters[] presentParameters) {
            if(direct3D == null || presentParameters == null || presentParameters.Length == 0) {
                throw new ArgumentNullException();
            }
            this.presentParameters = presentParameters[0];
        }

        /// <summary>
        /// Gets or sets the vertex format of the next draw.
        /// </summary>
        public VertexFormat VertexFormat { get; set; }

        public Result TestCooperativeLevel() {
            return ResultCode.Success;
        }

        public Result Reset(params PresentParameters[] presentParameters) {
            this.presentParameters = presentParameters[0];
            transforms.Clear();
            return ResultCode.Success;
        }

        public void SetRenderState(RenderState state, bool value) {
        }

        public void SetRenderState<T>(RenderState state, T value) where T : struct {
        }

        public Result Clear(ClearFlags clearFlags, Color4 color, float zdepth, int stencil) {
            if((clearFlags & ClearFlags.Target) == ClearFlags.Target) {
                clearColor = color;
            }
            return ResultCode.Success;
        }

        public Result BeginScene() {
            return ResultCode.Success;
        }

        public Result EndScene() {
            return ResultCode.Success;
        }

        public Result Present() {
            return ResultCode.Success;
        }

        /// <summary>
        /// Gets a transform; one never set is the identity.
        /// </summary>
        public Matrix GetTransform(TransformState state) {
            Matrix matrix;
            return transforms.TryGetValue(state, out matrix) ? matrix : Matrix.Identity;
        }

        public Result SetTransform(TransformState state, Matrix value) {
            transforms[state] = value;
            return ResultCode.Success;
        }

        public Result SetStreamSource(int stream, VertexBuffer streamData, int offsetInBytes, int stride) {
            return ResultCode.Success;
        }

        /// <summary>
        /// Draws nothing.
        /// </summary>
        public virtual Result DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) {
            return ResultCode.Success;
        }

        /// <summary>
        /// Gets a back buffer: a surface of the presentation size holding the last clear colour.
        /// </summary>
        public Surface GetBackBuffer(int swapChain, int backBuffer) {
            return new Surface(Math.Max(1, presentParameters.BackBufferWidth),
                Math.Max(1, presentParameters.BackBufferHeight), clearColor.ToArgb());
        }

        public void Dispose() {
        }
    }
}
