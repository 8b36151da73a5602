/*
 * Exercises the Direct3D graph library through small probes. ProbePlot records the devices and
 * span starts it is given, ProbeFunction records the range it is asked about, and ProbeDevice
 * records each draw with its World transform. InputGraph exposes the graph's protected mouse and
 * key handlers. One test hosts a graph in a Form and pumps messages so its render loop runs. The
 * others build a graph with NewGraph and call into it directly. Span limit rules, cursor rendering
 * and clamping, and the PLY parser's accepted and refused inputs are also tested.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D9;
using VALRADOR.Windows.DirectX.Direct3D9;
using VALRADOR.Windows.DirectX.Graph;
using VALRADOR.Windows.DirectX.Models;
using Xunit;

namespace SpectrumPC.Tests
{
    /// <summary>
    /// The Direct3D graph library (013) on the SlimDX stand-in: the graph and its spans, the cursor,
    /// the PLY parser.
    /// </summary>
    public class DirectXTests
    {
        #region Probes

        /// <summary>A plot that records what the graph asks of it.</summary>
        private class ProbePlot : IPlot
        {
            /// <summary>
            /// The devices passed to allocate and destroy, so a test can check both use the graph's
            /// current device.
            /// </summary>
            public Device Allocated, Destroyed;
            /// <summary>
            /// Each ComputePoints call appends the span's Start, which shows both how often points
            /// were recomputed and over which range.
            /// </summary>
            public List<double> ComputedStarts = new List<double>();
            private VertexBuffer buffer;

            public bool Visible { get { return true; } }
            public int VertexSize { get { return 16; } }
            public VertexFormat VertexFormat { get { return PositionColorVertex.Format; } }
            public VertexBuffer VertexBuffer { get { return buffer; } }
            public int NumLines { get; private set; }
            public bool UseXAxis2 { get { return false; } }
            public bool UseYAxis2 { get { return false; } }
            public bool ComputePointsNeeded { get; set; }

            public void AllocateD3DBuffer(Device d3dDevice)
            {
                Allocated = d3dDevice;
                // 32 bytes is room for two 16-byte vertices, matching VertexSize; Pool.Default
                // buffers are tied to the device that made them.
                buffer = new VertexBuffer(d3dDevice, 32, Usage.WriteOnly, VertexFormat, Pool.Default);
            }

            public void DestroyD3DBuffer(Device d3dDevice)
            {
                Destroyed = d3dDevice;
            }

            public void ComputePoints(Span xSpan)
            {
                ComputedStarts.Add(xSpan.Start);
                // NumLines is 0 until the first ComputePoints call.
                NumLines = 1;
            }

            public double ComputeY(double x) { return -50; }
            public double PeakYOverRange(double xStart, double xStop) { return -50; }
        }

        /// <summary>A function with one peak value that records the ranges asked for.</summary>
        private class ProbeFunction : IFunction
        {
            public double Peak;
            /// <summary>
            /// NaN until PeakYOverRange is called, so a range the cursor never asked for fails the
            /// InRange check.
            /// </summary>
            public double AskedStart = double.NaN, AskedStop = double.NaN;
            public double ComputeY(double x) { return Peak; }
            public double PeakYOverRange(double xStart, double xStop)
            {
                AskedStart = xStart;
                AskedStop = xStop;
                return Peak;
            }
        }

        /// <summary>A stand-in device that records each draw with the World transform in force.</summary>
        private class ProbeDevice : Device
        {
            /// <summary>
            /// Each entry holds the primitive type, the primitive count and the World transform in
            /// force at that draw.
            /// </summary>
            public List<Tuple<PrimitiveType, int, Matrix>> Draws = new List<Tuple<PrimitiveType, int, Matrix>>();

            public ProbeDevice()
                : base(D3D9Constants.Instance.Direct3D, 0, DeviceType.Hardware, IntPtr.Zero,
                      CreateFlags.HardwareVertexProcessing, new PresentParameters())
            {
            }

            public override Result DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
            {
                // The transform is read before the base call, so it is the one this draw used.
                Draws.Add(Tuple.Create(primitiveType, primitiveCount, GetTransform(TransformState.World)));
                return base.DrawPrimitives(primitiveType, startVertex, primitiveCount);
            }
        }

        /// <summary>Opens the graph's input handlers to the tests.</summary>
        private class InputGraph : D3DGraph
        {
            public void Mouse(int kind, int x, int y)
            {
                // Always the left button with one click; kind 0 presses, 1 moves, and any other
                // value releases.
                MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                if (kind == 0) OnMouseDown(e);
                else if (kind == 1) OnMouseMove(e);
                else OnMouseUp(e);
            }

            public bool Key(Keys key)
            {
                Message msg = Message.Create(IntPtr.Zero, 0x100, IntPtr.Zero, IntPtr.Zero);
                // Returns whether the graph handled the key.
                return ProcessCmdKey(ref msg, key);
            }
        }

        private static void PumpUntil(Func<bool> condition)
        {
            Stopwatch sw = Stopwatch.StartNew();
            // Gives up silently after 10 seconds, leaving the assertions that follow to report the
            // failure.
            while (!condition() && sw.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        private static D3DGraph NewGraph(D3DGraph graph)
        {
            // Not shown: no window, so no render loop; the test drives it.
            graph.Size = new Size(470, 325);
            graph.LeftVerticalAxisFormat = v => v.ToString("0") + " dBm";
            // SetSpan takes a center and a width, so X covers 0 to 1000 and Y covers -110 to -10.
            graph.XSpan.SetSpan(500, 1000);
            graph.YSpan.SetSpan(-60, 100);
            return graph;
        }

        #endregion

        #region Job 1: the graph keeps its axes and span

        [Fact]
        public void GraphInAFormRendersPlotsAndLabelsThroughItsRenderLoopAndFollowsItsSpan()
        {
            List<double> topLabels = new List<double>();
            List<double> spanEvents = new List<double>();
            ProbePlot plot = new ProbePlot();
            D3DGraph graph = new D3DGraph { Dock = DockStyle.Fill };
            graph.Cursors.Add(new D3DGraphCursor());
            graph.XSpan.SetSpan(500, 1000);
            graph.YSpan.SetSpan(-60, 100);
            // Records each value the graph formats for the top axis, so the tests can see which
            // labels were made.
            graph.TopHorizontalAxisFormat = v => { topLabels.Add(v); return v.ToString("0"); };
            graph.XSpan.SpanChanged += (s, a) => spanEvents.Add(s.Center);
            graph.AddPlot(plot);
            int frames = 0;
            // Counts frames, so the test can wait until the render loop has drawn once.
            graph.Rendering += (s, e) => frames++;

            using (Form form = new Form { ClientSize = new Size(480, 320) })
            {
                form.Controls.Add(graph);
                form.Show();
                PumpUntil(() => frames > 0);

                Assert.True(graph.RenderLoopRunning);
                Assert.NotNull(plot.Allocated);
                Assert.Same(graph.D3DDevice, plot.Allocated);
                // The first frame computes points over the initial span, which starts at 500 -
                // 1000 / 2 = 0.
                Assert.Equal(new[] { 0.0 }, plot.ComputedStarts);
                Assert.Contains(0.0, topLabels);
                Assert.Contains(1000.0, topLabels);

                // Moving the center raises SpanChanged at once and marks the plot for
                // recomputation, which happens on a later frame: the new start is 700 - 500 = 200.
                graph.XSpan.Center = 700;
                Assert.Equal(new[] { 700.0 }, spanEvents);
                Assert.True(plot.ComputePointsNeeded);
                PumpUntil(() => plot.ComputedStarts.Count > 1);
                Assert.Equal(200.0, plot.ComputedStarts[1]);

                Device device = graph.D3DDevice;
                // The captured frame, its stream and the decoded bitmap are all disposed.
                using (VALRADOR.Windows.DirectX.CapturedFrame captured = graph.CaptureFrame())
                using (Stream stream = captured.GetStream())
                using (Bitmap frame = (Bitmap)Image.FromStream(stream))
                {
                    Assert.Equal(graph.ClientSize, frame.Size);
                }
                // Once its device is released, a resize starts the graph again on a new device.
                graph.StopRenderLoop();
                // Disposing the device destroys the plot's buffer on that same device.
                graph.DisposeDirect3DDevice();
                Assert.Same(device, plot.Destroyed);
                // After the resize, the graph runs on a new device, which disposing the form then
                // releases through the plot.
                form.ClientSize = new Size(400, 300);
                Assert.True(graph.RenderLoopRunning);
                device = graph.D3DDevice;
                form.Dispose();
                Assert.Same(device, plot.Destroyed);
            }
        }

        [Theory]
        [InlineData(50, 20, 50, 20)]     // inside: kept
        [InlineData(50, 5, 50, 10)]      // narrower than MinWidth
        [InlineData(50, 80, 50, 50)]     // wider than MaxWidth
        [InlineData(5, 20, 10, 20)]      // slides back inside Min
        [InlineData(99, 40, 80, 40)]     // slides back inside Max
        public void SpanKeepsItsRangeInsideItsLimits(double center, double width, double expectedCenter, double expectedWidth)
        {
            Span span = new Span();
            // Limits are min 0, max 100, min width 10 and max width 50. A width out of range is
            // brought to the nearest limit, and a range past either end slides back without
            // changing its width. So center 5 with width 20 moves to center 10 (0 to 20), and
            // center 99 with width 40 moves to center 80 (60 to 100).
            span.SetLimits(0, 100, 10, 50);
            span.SetSpan(center, width);
            Assert.Equal(expectedCenter, span.Center, 9);
            Assert.Equal(expectedWidth, span.Width, 9);
            // Start stays at Center - Width / 2 after any adjustment.
            Assert.Equal(span.Center - span.Width / 2, span.Start, 9);
        }

        [Fact]
        public void SpanRaisesChangedOnlyWhenItsRangeMoves()
        {
            Span span = new Span();
            span.SetSpan(50, 20);
            int events = 0;
            span.SpanChanged += (s, a) => events++;
            // Setting the same range, or limits the range already fits in, raises no event.
            span.SetSpan(50, 20);
            span.SetLimits(0, 100, 0, 100);
            Assert.Equal(0, events);
            // The range 40 to 60 now starts below the minimum of 45, so it slides to 45 to 65
            // (center 55), raising one event.
            span.SetLimits(45, 100, 0, 100);
            Assert.Equal(1, events);
            Assert.Equal(55, span.Center, 9);
        }

        [Theory]
        [InlineData(0, -1)]
        [InlineData(double.NaN, 1)]
        public void SpanRefusesAnInvalidRange(double center, double width)
        {
            // A negative width, a NaN center, or a minimum above the maximum is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new Span().SetSpan(center, width));
            Assert.Throws<ArgumentException>(() => new Span().SetLimits(10, 0, 0, 1));
        }

        [Fact]
        public void GraphConvertsBetweenPixelsAndAxisValuesInsideItsBounds()
        {
            D3DGraph graph = NewGraph(new D3DGraph());
            Rectangle bounds = graph.GraphBounds;
            // The left-axis labels take room, so the plotting area starts to the right of the
            // control's edge.
            Assert.True(bounds.X > 5);   // room for the left labels
            Assert.Equal(0.0, graph.ConvertToXAxisFromControlBounds(bounds.X), 6);
            Assert.Equal(1000.0, graph.ConvertToXAxisFromControlBounds(bounds.Right), 6);
            // The X axis runs 0 to 1000 across the graph bounds, so a quarter of the width is 250;
            // the Y axis bottom, -110, maps to the bottom pixel.
            Assert.Equal(250.0, graph.ConvertToXAxisFromGraphBounds(bounds.Width / 4f), 6);
            Assert.Equal(bounds.X + bounds.Width / 2f, graph.ConvertFromXAxisToControlBounds(500), 3);
            Assert.Equal(bounds.Bottom, graph.ConvertFromYAxisToControlBounds(-110), 3);
        }

        [Fact]
        public void GraphZoomsOnADragButNotOnAClickOrACursorDrag()
        {
            InputGraph graph = (InputGraph)NewGraph(new InputGraph());
            D3DGraphCursor cursor = new D3DGraphCursor();
            graph.Cursors.Add(cursor);
            graph.DragZoomEnabled = true;
            int x0 = graph.GraphBounds.X;
            // Axis units per pixel across the graph bounds, used to turn pixel positions into
            // expected X values.
            double pixel = 1000.0 / graph.GraphBounds.Width;

            // A 4-pixel drag is treated as a click and does not zoom.
            graph.Mouse(0, x0 + 100, 50); graph.Mouse(1, x0 + 104, 50); graph.Mouse(2, x0 + 104, 50);
            Assert.Equal(1000, graph.XSpan.Width, 6);

            // With the cursor at pixel 100, pressing there grabs the cursor, so the drag moves it
            // to pixel 200 instead of zooming.
            cursor.X = 100 * pixel;
            graph.Mouse(0, x0 + 100, 50); graph.Mouse(1, x0 + 200, 50); graph.Mouse(2, x0 + 200, 50);
            Assert.Equal(1000, graph.XSpan.Width, 6);
            Assert.Equal(200 * pixel, cursor.X, 6);

            // The Left key is handled and moves the cursor back one pixel.
            Assert.True(graph.Key(Keys.Left));
            Assert.Equal(199 * pixel, cursor.X, 6);

            // A drag away from the cursor zooms to the dragged pixels: 250 to 350 becomes a width
            // of 100 pixels centered on pixel 300, in axis units.
            graph.Mouse(0, x0 + 250, 50); graph.Mouse(1, x0 + 350, 50); graph.Mouse(2, x0 + 350, 50);
            Assert.Equal(100 * pixel, graph.XSpan.Width, 6);
            Assert.Equal(300 * pixel, graph.XSpan.Center, 6);
        }

        #endregion

        #region Job 2: the cursor

        [Fact]
        public void CursorDrawsBarArrowAndTextAtTheFunctionValueUnderIt()
        {
            D3DGraph graph = NewGraph(new D3DGraph());
            D3DGraphCursor cursor = new D3DGraphCursor { Style = D3DGraphCursor.CursorStyle.ArrowBarAndText };
            ProbeFunction function = new ProbeFunction { Peak = -40 };
            List<double> texts = new List<double>();
            graph.Cursors.Add(cursor);
            cursor.SelectedFunction = function;
            cursor.CursorTextFormat = (x, y) => { texts.Add(y); return y.ToString(); };
            // 300 lies inside the 0 to 1000 span, so the span does not scroll.
            cursor.X = 300;

            ProbeDevice device = new ProbeDevice();
            // Resources are allocated and rendered directly on the probe device, without a render
            // loop.
            cursor.AllocateD3DResources(device);
            cursor.Render(device);

            // The cursor asks for the function's peak over a range that contains its X, and passes
            // that value to the text formatter.
            Assert.InRange(300, function.AskedStart, function.AskedStop);
            Assert.Equal(new[] { -40.0 }, texts);
            Assert.Equal(2, device.Draws.Count);
            Assert.Equal(PrimitiveType.LineList, device.Draws[0].Item1);
            // The bar is drawn as a line list whose line count is the graph height divided by 10
            // in integer arithmetic: a height of 300 would give 30 lines.
            Assert.Equal(graph.GraphBounds.Height / 10, device.Draws[0].Item2);

            Assert.Equal(PrimitiveType.TriangleList, device.Draws[1].Item1);
            // The arrow is six triangles, drawn second.
            Assert.Equal(6, device.Draws[1].Item2);
            Matrix arrow = device.Draws[1].Item3;
            Assert.Equal(300f, arrow.M41);
            // The arrow's World transform translates it to the cursor's X and the function's
            // value.
            Assert.Equal(-40f, arrow.M42);
            // Arrow pixels scale to axis units; the z scale divides by the arrow's width.
            Assert.Equal(1000f / graph.GraphBounds.Width, arrow.M11, 4);
            // The Y span is 100 units tall, so one pixel is 100 / height units.
            Assert.Equal(100f / graph.GraphBounds.Height, arrow.M22, 4);
            Assert.False(float.IsNaN(arrow.M33) || float.IsInfinity(arrow.M33));

            // Without the bar, the arrow and the text are still drawn.
            D3DGraphCursor noBar = new D3DGraphCursor { Style = D3DGraphCursor.CursorStyle.Arrow | D3DGraphCursor.CursorStyle.Text };
            graph.Cursors.Add(noBar);
            noBar.SelectedFunction = function;
            noBar.CursorTextFormat = cursor.CursorTextFormat;
            noBar.X = 300;
            device.Draws.Clear();
            noBar.AllocateD3DResources(device);
            noBar.Render(device);
            // Without the bar only the arrow is drawn, but the text is still formatted, so the
            // recorded texts grow to two.
            Assert.Equal(PrimitiveType.TriangleList, Assert.Single(device.Draws).Item1);
            Assert.Equal(new[] { -40.0, -40.0 }, texts);

            // Replacing a cursor through the indexer detaches the old one and attaches the new one.
            D3DGraphCursor replacement = new D3DGraphCursor();
            graph.Cursors[1] = replacement;
            Assert.Null(noBar.Graph);
            // The replacement is attached to the same graph.
            Assert.Same(graph, replacement.Graph);
        }

        [Theory]
        [InlineData(-100, 0, 500)]      // clamped to Min, span scrolled to show it
        [InlineData(5000, 2000, 1500)]  // clamped to Max
        [InlineData(1200, 1200, 700)]   // past Stop: span scrolls
        [InlineData(400, 400, 500)]     // inside: span stays
        public void CursorStaysInsideTheAxisLimitsAndScrollsTheSpan(double x, double expectedX, double expectedCenter)
        {
            D3DGraph graph = NewGraph(new D3DGraph());
            // Limits 0 to 2000 with widths 10 to 2000, while the span stays 0 to 1000 (center
            // 500). X is clamped into 0 to 2000. The span scrolls only when X falls past its stop:
            // 5000 becomes 2000, giving center 1500; 1200 gives 200 to 1200, center 700; 0 and 400
            // already lie inside, so the center stays 500.
            graph.XSpan.SetLimits(0, 2000, 10, 2000);
            D3DGraphCursor cursor = new D3DGraphCursor();
            graph.Cursors.Add(cursor);
            int changes = 0;
            cursor.XChanged += (s, e) => changes++;

            cursor.X = x;

            Assert.Equal(expectedX, cursor.X);
            Assert.Equal(expectedCenter, graph.XSpan.Center, 6);
            // Exactly one XChanged per assignment, even when X is clamped.
            Assert.Equal(1, changes);
        }

        #endregion

        #region Job 3: PLY models

        /// <summary>
        /// The header's element declarations go in {0}. The data are three vertices, (0,0,0),
        /// (1,0,0) and (0.5,1,0), each with normal (0,0,1), plus one triangle 0 1 2. A blank line
        /// between vertices must be skipped.
        /// </summary>
        private const string Ply =
            "ply\r\nformat ascii 1.0\r\ncomment made by hand\r\n{0}" +
            "end_header\r\n0 0 0 0 0 1\r\n\r\n1 0 0 0 0 1\r\n0.5 1 0 0 0 1\r\n3 0 1 2\r\n";
        private const string Vertices =
            "element vertex 3\r\nproperty float x\r\nproperty float y\r\nproperty float z\r\n" +
            "property float nx\r\nproperty float ny\r\nproperty float nz\r\n";
        /// <summary>
        /// Each face is a uchar count followed by uint indices.
        /// </summary>
        private const string Faces = "element face 1\r\nproperty list uchar uint vertex_indices\r\n";

        [Theory]
        [InlineData(false, "en-US")]
        [InlineData(true, "en-US")]     // faces declared before vertices
        [InlineData(false, "de-DE")]    // decimal comma culture
        public void PlyParserReadsTrianglesIntoVertices(bool facesFirst, string culture)
        {
            // The thread culture is restored in finally so later tests on this thread are not
            // affected.
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a decimal comma, so "0.5" parses only if the parser ignores the current
            // culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                string text = string.Format(Ply, facesFirst ? Faces + Vertices : Vertices + Faces);
                IModelParser parser = new PLYParser();
                // One vertex is written per face corner, so one triangle gives three vertices in
                // index order.
                PositionNormalVertex[] v = (PositionNormalVertex[])parser.ParseModel(
                    VertexFormat.Position | VertexFormat.Normal, new StringReader(text));

                Assert.Equal(3, v.Length);
                Assert.Equal(new float[] { 0, 1, 0.5f }, new[] { v[0].x, v[1].x, v[2].x });
                Assert.Equal(1f, v[2].y);
                Assert.Equal(1f, v[1].nz);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Theory]
        [InlineData("ply", "plx")]                                                    // not a PLY stream
        [InlineData("format ascii 1.0", "format binary_little_endian 1.0")]
        [InlineData("comment made by hand", "obj_info made by hand")]                 // unknown header line
        [InlineData("vertex_indices", "vertex_indices\r\nproperty uchar red")]        // extra property
        [InlineData("uchar uint", "uchar int")]                                       // list type
        [InlineData("property float nz\r\n", "property float nz\r\nproperty float s\r\n")]
        [InlineData("0.5 1 0 0 0 1", "0.5 1 0 0 0 1 ")]                               // trailing space
        [InlineData("3 0 1 2", "4 0 1 2 0")]                                          // not a triangle
        [InlineData("3 0 1 2", "3 0 1 3")]                                            // index past the vertices
        [InlineData("element face 1\r\nproperty list uchar uint vertex_indices\r\n", "")] // no faces declared
        public void PlyParserRefusesMalformedFiles(string part, string replacement)
        {
            // The part is checked to be present first, so each case really changes the text;
            // Replace changes every occurrence.
            string text = string.Format(Ply, Vertices + Faces);
            Assert.Contains(part, text);
            text = text.Replace(part, replacement);
            // Each single change must make the parser refuse the file with FormatException.
            Assert.Throws<FormatException>(() => new PLYParser().ParseModel(
                VertexFormat.Position | VertexFormat.Normal, new StringReader(text)));
        }

        [Fact]
        public void PlyParserSupportsOnlyPositionNormalVertices()
        {
            string text = string.Format(Ply, Vertices + Faces);
            // Even valid PLY text is refused with NotSupportedException for any vertex format
            // other than position plus normal.
            Assert.Throws<NotSupportedException>(() => new PLYParser().ParseModel(
                PositionColorVertex.Format, new StringReader(text)));
        }

        #endregion
    }
}
