/*
 * Draws an RSSI-over-time trace as a Direct3D 9 line strip whose vertex colours follow a
 * colour-key gradient. ComputePoints turns the visible axis span into a range of sample indices
 * using the time converter and binary search. GraphRssi then builds the vertices, adding extra
 * ones wherever the line crosses a gradient key level so that colours change exactly at that
 * level. It writes them into a vertex buffer that is only replaced when it is too small.
 * AllocateD3DBuffer supplies the device, and the Color, Z, Trace and TimeConverter setters raise
 * ComputePointsNeeded. PeakYOverRange answers peak queries from the same time-sorted samples.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using VALRADOR.Windows.DirectX;
using VALRADOR.Windows.DirectX.Direct3D9;
using VALRADOR.Windows.DirectX.Graph;
using MitaLor.SpectrumPC.Waterfall.Models;
using SlimDX;
using SlimDX.Direct3D9;
using Color = System.Drawing.Color;
using Device = SlimDX.Direct3D9.Device;
using MitaLor.SpectrumPC.Waterfall.Data;
using VALRADOR.Data.Waterfall.Forms;

namespace MitaLor.SpectrumPC.Waterfall.Controls
{
    public class RssiPlot : IPlot, IFunction
    {
        #region Comparers
        /// <summary>
        /// Array.BinarySearch passes the array element as x and the searched value as y, so x is
        /// always a gradient key and y the sample being placed among the keys by its dB.
        /// </summary>
        private class GradientKeyComparer : IComparer
        {
            #region IComparer Members

            public int Compare(object x, object y)
            {
                GradientKeyValue key = (GradientKeyValue)x;
                return key.Value.CompareTo(((RssiSample)y).dB);
            }

            #endregion
        }

        /// <summary>
        /// Used to search trace.Samples for a time, with x the sample and y the DateTime; the
        /// search is only meaningful if the samples are in ascending Time order.
        /// </summary>
        private class RssiDateComparer : IComparer
        {
            #region IComparer Members

            public int Compare(object x, object y)
            {
                return ((RssiSample)x).Time.CompareTo((DateTime)y);
            }

            #endregion
        }
        #endregion

        #region Fields
        private static readonly GradientKeyComparer gradientKeyComparer = new GradientKeyComparer();
        private static readonly RssiDateComparer rssiDateComparer = new RssiDateComparer();
        private Color color;
        private Device device;
        /// <summary>
        /// GetColorIndex's binary search needs the keys from GetSortedKeys to be in ascending Value
        /// order.
        /// </summary>
        private readonly ColorKey key = ColorKey.Default;
        private TimeAxisConverter timeAxisConverter;
        private RssiTrace trace;
        private VertexBuffer vertexBuffer;
        /// <summary>
        /// Capacity of the current buffer counted in vertices, not bytes, so a shorter line can
        /// reuse it.
        /// </summary>
        private int vertexBufferSize;
        private float z;
        #endregion

        #region Constructors
        public RssiPlot()
        {
            vertexBuffer = null;
            ComputePointsNeeded = true;
            Visible = true;
            z = 0.5f;
            Color = System.Drawing.Color.LightGreen;
        }

        /// <summary>
        /// Visible, Z and Color take the defaults of the constructor above.
        /// </summary>
        public RssiPlot(RssiTrace trace, TimeAxisConverter converter) : this()
        {
            Trace = trace;
            TimeConverter = converter;
        }
        #endregion

        #region IFunction Member

        public double ComputeY(double x)
        {
            DateTime time = TimeConverter.GetDateTime(x);
            throw new NotImplementedException();
        }

        #endregion

        #region Properties
        public Color Color
        {
            get { return color; }
            set
            {
                // Only a real change asks for new points, so assigning the same colour costs
                // nothing.
                if (color != value)
                {
                    color = value;
                    ComputePointsNeeded = true;
                }
            }
        }

        public bool ComputePointsNeeded { get; set; }

        public float Z
        {
            get { return z; }
            set
            {
                // float.Equals treats NaN as equal to NaN, so assigning NaN again raises no
                // recompute, where != would.
                if (!z.Equals(value))
                {
                    z = value;
                    ComputePointsNeeded = true;
                }
            }
        }

        public bool Visible { get; set; }

        public VertexFormat VertexFormat
        {
            get { return VertexFormat.Diffuse | VertexFormat.Position; }
        }

        public int VertexSize
        {
            // Bytes per vertex; the buffer size and the lock length in this class are both
            // multiples of this struct size.
            get { return Marshal.SizeOf(typeof(PositionColorVertex)); }
        }

        public VertexBuffer VertexBuffer
        {
            get { return vertexBuffer; }
        }

        /// <summary>
        /// Segments in the current strip, one less than the vertices written; zero means nothing to
        /// draw.
        /// </summary>
        public int NumLines { get; private set; }

        public bool UseXAxis2 { get; set; }

        public bool UseYAxis2 { get; set; }

        public RssiTrace Trace
        {
            get { return trace; }
            set
            {
                // Unlike Color and Z, any assignment flags a recompute, even the same trace.
                trace = value;
                ComputePointsNeeded = true;
            }
        }

        public TimeAxisConverter TimeConverter
        {
            get { return timeAxisConverter; }
            set
            {
                timeAxisConverter = value;
                ComputePointsNeeded = true;
            }
        }
        #endregion

        #region IPlot Methods
        /// <summary>
        /// The device is only stored here; the buffer is created on the next ComputePoints that
        /// has lines to draw, which this asks for.
        /// </summary>
        public void AllocateD3DBuffer(Device device)
        {
            this.device = device;
            ComputePointsNeeded = true;
        }

        /// <summary>
        /// Releases the buffer only; the next ComputePoints that has lines to draw creates a new
        /// one on the stored device.
        /// </summary>
        public void DestroyD3DBuffer(Device device)
        {
            DisposeVertexBuffer();
        }

        public void ComputePoints(Span xSpan)
        {
            // Without a trace nothing is drawn, not even the lines of the previous one.
            if (trace == null) { NumLines = 0; return; }

            // Find points on either side of x start and x stop
            var firstSample = Array.BinarySearch(trace.Samples, TimeConverter.GetDateTime(xSpan.Start), rssiDateComparer);
            var lastSample = Array.BinarySearch(trace.Samples, TimeConverter.GetDateTime(xSpan.Stop), rssiDateComparer);

            // A miss gives the complement of the insertion point, that is the first sample after
            // the span start. With samples at times 10, 20 and 30 and a start at 15, the result is
            // ~1, so index 1 (time 20) is used.
            if (firstSample < 0) firstSample = ~firstSample;
            // A miss at the stop moves back to the last sample before it: with a stop at 25 the
            // result is ~2, so index 1.
            if (lastSample < 0) lastSample = ~lastSample - 1;

            // A line needs two samples inside the span. In the 15–25 example, first and last are
            // both 1, so nothing is drawn. A stop before every sample gives -1, which this test
            // also catches.
            if (firstSample == trace.Samples.Length || lastSample == 0 || lastSample <= firstSample)
            {
                NumLines = 0;
                return;
            }

            // Graph all the lines
            GraphRssi(firstSample, lastSample);
        }

        /// <summary>
        /// Returns the highest dB value of the trace within the given axis range.
        /// When the range lies between two samples, the value is interpolated.
        /// </summary>
        /// <param name="xStart"></param>
        /// <param name="xStop"></param>
        /// <returns></returns>
        public double PeakYOverRange(double xStart, double xStop)
        {
            DateTime dateStart = TimeConverter.GetDateTime(xStart);
            DateTime dateStop = TimeConverter.GetDateTime(xStop);
            int firstSample = Array.BinarySearch(trace.Samples, dateStart, rssiDateComparer);
            int lastSample = Array.BinarySearch(trace.Samples, dateStop, rssiDateComparer);

            // Equal negative results mean both ends fall in the same gap, so no sample lies in the
            // range.
            if (firstSample < 0 && lastSample < 0 && firstSample == lastSample)
            { // between points
                int after = ~firstSample;
                if (after == 0 || after == trace.Samples.Length) return double.NaN; // no samples before or after
                RssiSample sample1 = trace.Samples[after - 1];
                RssiSample sample2 = trace.Samples[after];
                // The value is a straight line through the two neighbours, so its maximum over the
                // range lies at one end. With (x 0, -80 dB) and (x 10, -60 dB) and a range of 2–4,
                // the slope is 2 and the intercept is -80, giving -76 and -72, so -72 is returned.
                float slope = (float)((sample2.dB - sample1.dB) / (timeAxisConverter.GetAxisValue(sample2.Time) - timeAxisConverter.GetAxisValue(sample1.Time)));
                float intercept = (float)(sample2.dB - slope * timeAxisConverter.GetAxisValue(sample2.Time));
                return Math.Max(slope * xStart + intercept, slope * xStop + intercept);
            }

            // A miss at the start moves to the first sample after xStart.
            if (firstSample < 0)
                firstSample = ~firstSample;
            // The loop excludes the stop index: a miss gives the first sample after xStop, and a
            // sample lying exactly on xStop is moved past so that it is counted. If no sample is
            // in range the result is NaN, as between two samples without neighbours.
            if (lastSample < 0)
                lastSample = ~lastSample;
            else
                ++lastSample;

            double peak = Double.NegativeInfinity;
            for (int sample = firstSample; sample < lastSample; ++sample)
            {
                if (trace.Samples[sample].dB > peak)
                    peak = trace.Samples[sample].dB;
            }
            return Double.IsNegativeInfinity(peak) ? double.NaN : peak;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Vertices cover firstSample to lastSample inclusive. Between each pair of samples, one
        /// vertex is inserted at every gradient key value the segment crosses, carrying that key's
        /// colour.
        /// </summary>
        private void GraphRssi(int firstSample, int lastSample)
        {
            // Create new lines
            var vertices = new List<PositionColorVertex>();
            var samples = trace.Samples;
            var sortedKeys = key.GetSortedKeys();

            // Built the same way as GetVertex builds the later vertices.
            PositionColorVertex lastVertex = new PositionColorVertex { x = (float)TimeConverter.GetAxisValue(samples[firstSample].Time), y = (float)samples[firstSample].dB, Color = (uint)key.GetColor(samples[firstSample].dB).ToArgb() };
            vertices.Add(lastVertex);

            PositionColorVertex vertex;
            // We already added the first index, so start at the next one
            // We will end on the last index, give or take
            int startColor = GetColorIndex(sortedKeys, trace.Samples[firstSample]);
            for (int actualSample = firstSample + 1; actualSample <= lastSample; ++actualSample)
            {
                vertex = GetVertex(samples[actualSample]);
                int endColor = GetColorIndex(sortedKeys, samples[actualSample]);
                // With keys -90, -70 and -50, a step from -80 dB (index 1) to -60 dB (index 2)
                // inserts one vertex at -70 using key 1.
                if (endColor > startColor)
                {
                    for (int colorChange = startColor; colorChange < endColor; ++colorChange)
                        InterpolateVertex(lastVertex, vertex, sortedKeys, colorChange, vertices);
                }
                else if (endColor < startColor)
                    for (int colorChange = startColor - 1; colorChange >= endColor; --colorChange)
                        InterpolateVertex(lastVertex, vertex, sortedKeys, colorChange, vertices);

                startColor = endColor;
                vertices.Add(vertex);
                lastVertex = vertex;
            }

            // The list forms one strip, so each inserted crossing adds a segment as well.
            NumLines = vertices.Count - 1;

            // Write the line to the VertexBuffer
            if (vertexBuffer == null || vertexBufferSize < vertices.Count)
            {
                DisposeVertexBuffer();
                CreateVertexBuffer(vertices.Count);
            }
            WriteVertexBuffer(vertices, 0, vertices.Count);
        }

        private PositionColorVertex GetVertex(RssiSample sample)
        {
            PositionColorVertex toReturn = default(PositionColorVertex);
            toReturn.x = (float)TimeConverter.GetAxisValue(sample.Time);
            toReturn.y = (float)sample.dB;
            toReturn.Color = (uint)key.GetColor(sample.dB).ToArgb();

            return toReturn;
        }

        /// <summary>
        /// Solves x for a given dB on the segment, so the slope here is x per dB. For (0, -80) and
        /// (10, -60), the slope is 0.5 and the intercept is 40, so key -70 lands at x 5. It is only
        /// called when the colour indices differ, which means the two dB values differ.
        /// </summary>
        private static void InterpolateVertex(PositionColorVertex lastVertex, PositionColorVertex vertex,
            GradientKeyValue[] sortedKeys, int keyIndex, List<PositionColorVertex> vertices)
        {
            // Interpolate
            float slope = (lastVertex.x - vertex.x) / (lastVertex.y - vertex.y);
            float intercept = vertex.x - slope * vertex.y;
            GradientKeyValue key = sortedKeys[keyIndex];
            
            PositionColorVertex interpolatedVertex = new PositionColorVertex
            {
                y = (float)key.Value,
                Color = (uint)key.Color.ToArgb(),
                x = slope * (float)key.Value + intercept
            };
            vertices.Add(interpolatedVertex);
        }

        /// <summary>
        /// Counts the keys at or below the sample's dB. A miss gives the insertion point, and an
        /// exact hit is moved one place up so the key counts. With keys -90, -70 and -50, -71 dB
        /// gives 1 and -70 dB gives 2.
        /// </summary>
        private static int GetColorIndex(GradientKeyValue[] sortedKeys, RssiSample sample)
        {
            int colorIndex = Array.BinarySearch(sortedKeys, sample, gradientKeyComparer);
            if (colorIndex < 0)
                colorIndex = ~colorIndex;
            else
                ++colorIndex;
            return colorIndex;
        }

        private void CreateVertexBuffer(int vertices)
        {
            try
            {
                // Default-pool resources must be released before a Direct3D 9 device reset;
                // DestroyD3DBuffer does that through DisposeVertexBuffer.
                vertexBufferSize = vertices;
                vertexBuffer = new VertexBuffer(device,
                                            Marshal.SizeOf(typeof(PositionColorVertex)) * vertices,
                                            Usage.WriteOnly,
                                            VertexFormat,
                                            Pool.Default);
            }
            catch (Exception) { }
        }

        private void DisposeVertexBuffer()
        {
            if (vertexBuffer == null) return;
            vertexBuffer.Dispose();
            // Cleared so that the next GraphRssi sees no buffer and creates one.
            vertexBuffer = null;
        }

        protected void WriteVertexBuffer(IList<PositionColorVertex> vertices, int startIndex, int count)
        {
            DataStream stream = null;
            try
            {
                // Locks only the bytes being written, starting at offset 0.
                stream = vertexBuffer.Lock(0, Marshal.SizeOf(typeof(PositionColorVertex)) * count, LockFlags.None);
                stream.WriteRange(vertices.ToArray(), startIndex, count);
            }
            // No buffer (its creation failed) or a failed lock: nothing is drawn rather than an
            // empty or stale buffer.
            catch (Exception) { NumLines = 0; }
            finally
            {
                try
                {
                    // A non-null stream means Lock succeeded, so only then is there a lock to
                    // release.
                    if (stream != null) vertexBuffer.Unlock();
                }
                catch (Exception) { }
            }
        }

        #endregion
    }
}
