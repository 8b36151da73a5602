using System;
using System.Runtime.InteropServices;
using SlimDX;
using SlimDX.Direct3D9;
using VALRADOR.Data;
using VALRADOR.Windows.DirectX.Direct3D9;
using VALRADOR.Windows.DirectX.Graph;
using Device = SlimDX.Direct3D9.Device;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    /// <summary>
    /// The line of one trace segment on the D3D graph. X is in graph units (Hz divided by
    /// TraceGraphView.GraphResolution), Y in dBm. The line takes the trace's colour and visibility;
    /// the selected trace is drawn in front in its full colour, the others dimmed.
    /// </summary>
    public class TracePlot : IPlot
    {
        #region Fields

        /// <summary>
        /// Unselected traces are drawn with each colour channel scaled by this factor.
        /// </summary>
        private const float DimFactor = 0.6f;

        private readonly TraceViewModel trace;
        private readonly double[] amplitudes;
        private readonly double start;
        private readonly double step;
        private Device device;
        private VertexBuffer vertexBuffer;
        private int vertexBufferSize;

        #endregion

        #region Constructor

        /// <summary>
        /// Copies the points of the segment: point i lies at FrequencySpan.Offset + i *
        /// FrequencySpan.Resolution Hz and has AmplitudeSpan.Offset + raw * AmplitudeSpan.Resolution dB.
        /// </summary>
        public TracePlot(TraceViewModel trace, TraceSegment segment)
        {
            this.trace = trace;
            start = segment.FrequencySpan.Offset / TraceGraphView.GraphResolution;
            step = segment.FrequencySpan.Resolution / TraceGraphView.GraphResolution;

            amplitudes = new double[segment.Count];
            double[] raw = ReadRaw(segment);

            for (int i = 0; i < amplitudes.Length; i++)
            {
                amplitudes[i] = segment.AmplitudeSpan.Offset + raw[i] * segment.AmplitudeSpan.Resolution;
            }

            ComputePointsNeeded = true;
        }

        #endregion

        #region Properties

        public bool Visible
        {
            get { return trace.Visible; }
        }

        public int VertexSize
        {
            get { return Marshal.SizeOf(typeof(PositionColorVertex)); }
        }

        public VertexFormat VertexFormat
        {
            get { return PositionColorVertex.Format; }
        }

        public VertexBuffer VertexBuffer
        {
            get { return vertexBuffer; }
        }

        public int NumLines { get; private set; }

        public bool UseXAxis2
        {
            get { return false; }
        }

        public bool UseYAxis2
        {
            get { return false; }
        }

        public bool ComputePointsNeeded { get; set; }

        #endregion

        #region IFunction Members

        /// <summary>
        /// The level at x, interpolated between the two neighbouring points; NaN outside the
        /// segment.
        /// </summary>
        public double ComputeY(double x)
        {
            double position = (x - start) / step;

            if (amplitudes.Length == 0 || position < 0 || position > amplitudes.Length - 1)
                return double.NaN;

            return ValueAt(position);
        }

        /// <summary>
        /// The highest level between xStart and xStop: the points inside the range and the line at
        /// both ends of it, so a range between two points gives the higher end of their line. NaN
        /// when the range misses the segment.
        /// </summary>
        public double PeakYOverRange(double xStart, double xStop)
        {
            double first = Math.Max((xStart - start) / step, 0);
            double last = Math.Min((xStop - start) / step, amplitudes.Length - 1);

            if (amplitudes.Length == 0 || first > last)
                return double.NaN;

            double peak = Math.Max(ValueAt(first), ValueAt(last));

            for (int i = (int)Math.Ceiling(first); i <= last; i++)
            {
                if (amplitudes[i] > peak)
                    peak = amplitudes[i];
            }

            return peak;
        }

        #endregion

        #region IPlot Methods

        /// <summary>
        /// The device is only stored here; the buffer is made by the next ComputePoints.
        /// </summary>
        public void AllocateD3DBuffer(Device d3dDevice)
        {
            device = d3dDevice;
            ComputePointsNeeded = true;
        }

        public void DestroyD3DBuffer(Device d3dDevice)
        {
            DisposeVertexBuffer();
            device = null;
        }

        /// <summary>
        /// Writes the points inside the span, plus one on each side so the line runs to the edges,
        /// as one line strip. Stays due while there is no device to hold the buffer.
        /// </summary>
        public void ComputePoints(Span xSpan)
        {
            int first = (int)Math.Max(Math.Floor((xSpan.Start - start) / step), 0);
            int last = (int)Math.Min(Math.Ceiling((xSpan.Stop - start) / step), amplitudes.Length - 1);

            // A line strip needs two points for one segment.
            if (last - first < 1)
            {
                NumLines = 0;
                ComputePointsNeeded = false;
                return;
            }

            if (device == null)
                return;

            var color = trace.Color;
            float z = 0;

            if (!trace.Selected)
            {
                color = System.Drawing.Color.FromArgb(color.A, (int)(color.R * DimFactor), (int)(color.G * DimFactor), (int)(color.B * DimFactor));
            }
            else
            {
                // In front of the other traces, behind the cursor.
                z = 0.1f;
            }

            var vertices = new PositionColorVertex[last - first + 1];

            for (int i = first; i <= last; i++)
            {
                vertices[i - first] = new PositionColorVertex
                {
                    x = (float)(start + i * step),
                    y = (float)amplitudes[i],
                    z = z,
                    Color = (uint)color.ToArgb()
                };
            }

            if (vertexBuffer == null || vertexBufferSize < vertices.Length)
            {
                DisposeVertexBuffer();
                vertexBufferSize = vertices.Length;
                vertexBuffer = new VertexBuffer(device, VertexSize * vertices.Length, Usage.WriteOnly, VertexFormat, Pool.Default);
            }

            DataStream stream = vertexBuffer.Lock(0, VertexSize * vertices.Length, LockFlags.None);
            stream.WriteRange(vertices, 0, vertices.Length);
            vertexBuffer.Unlock();

            // A line strip with n vertices has n-1 segments.
            NumLines = vertices.Length - 1;
            ComputePointsNeeded = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The raw point values of the segment; the readers store Byte or Single points.
        /// </summary>
        private static double[] ReadRaw(TraceSegment segment)
        {
            var raw = new double[segment.Count];

            if (segment.ElementType == typeof(byte))
            {
                var values = new byte[segment.Count];
                Marshal.Copy(segment.Data, values, 0, values.Length);
                Array.Copy(values, raw, values.Length);
            }
            else if (segment.ElementType == typeof(float))
            {
                var values = new float[segment.Count];
                Marshal.Copy(segment.Data, values, 0, values.Length);
                Array.Copy(values, raw, values.Length);
            }
            else
            {
                int size = Marshal.SizeOf(segment.ElementType);

                for (int i = 0; i < raw.Length; i++)
                {
                    object value = Marshal.PtrToStructure(new IntPtr(segment.Data.ToInt64() + (long)i * size), segment.ElementType);
                    raw[i] = Convert.ToDouble(value);
                }
            }

            return raw;
        }

        /// <summary>
        /// The level at a fractional point index inside the segment.
        /// </summary>
        private double ValueAt(double position)
        {
            int i = (int)Math.Floor(position);

            if (i >= amplitudes.Length - 1)
                return amplitudes[amplitudes.Length - 1];

            return amplitudes[i] + (amplitudes[i + 1] - amplitudes[i]) * (position - i);
        }

        private void DisposeVertexBuffer()
        {
            if (vertexBuffer == null) return;
            vertexBuffer.Dispose();
            vertexBuffer = null;
        }

        #endregion
    }
}
