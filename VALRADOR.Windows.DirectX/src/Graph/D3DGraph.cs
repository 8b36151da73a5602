using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Markup;

using SlimDX;
using SlimDX.Direct3D9;

using VALRADOR.Windows.DirectX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Graph
{
    /// <summary>
    /// A graph drawn with Direct3D: the plots (IPlot) of two X and two Y axes inside a border and
    /// grid, axis labels formatted by the FormatAxisDel delegates, and adornments such as cursors
    /// on top. The render loop starts as soon as the control has a window and a size.
    /// </summary>
    /// <remarks>
    /// Plots and adornments hold their vertices in axis values. Each frame the World transform maps
    /// those values into GraphBounds, with a larger z nearer the viewer.
    /// </remarks>
    [ContentProperty("Cursors")]
    public class D3DGraph : SlimDXD3D9Control
    {
        #region Constants

        //
        // Pixels between the control edge and the plot area on a side without labels
        private const int MARGIN = 5;

        //
        // Pixels kept for the labels of a vertical axis
        private const int LABEL_WIDTH = 70;

        //
        // Number of divisions of the X axis by vertical grid lines
        private const int GRID_DIVISIONS_VERTICAL = 10;

        //
        // Capacity of the grid vertex buffer: border, grid lines and the drag-zoom band
        private const int NUM_GRID_VERTICES = 200;

        //
        // Drags shorter than this many pixels are clicks, not zooms
        private const int MIN_ZOOM_DRAG = 10;

        #endregion

        #region Private data

        private readonly Span xSpan = new Span();
        private readonly Span ySpan = new Span();
        private readonly Span xSpan2 = new Span();
        private readonly Span ySpan2 = new Span();

        private readonly List<IPlot> plots = new List<IPlot>();
        private readonly List<GraphAdornment> adornments = new List<GraphAdornment>();
        private readonly GraphAdornmentCollection cursors;

        private FormatAxisDel topHorizontalAxisFormat;
        private FormatAxisDel leftVerticalAxisFormat;
        private FormatAxisDel rightVerticalAxisFormat;

        private int gridLinesHorizontal;
        private Color gridColor = Color.Gray;
        private Color borderColor = Color.White;
        private Color gridCenterColor = Color.LightGray;

        private bool dragZoomEnabled;
        private bool wheelZoomEnabled;
        private bool zooming;
        private int zoomStartX;
        private int zoomEndX;

        //
        // Device resources of the graph itself
        private VertexBuffer vbGrid;
        private readonly PositionColorVertex[] verticesGrid = new PositionColorVertex[NUM_GRID_VERTICES];
        private SlimDX.Direct3D9.Font dxFont;
        private Sprite fontSprite;

        #endregion

        public D3DGraph()
        {
            cursors = new GraphAdornmentCollection(this);
            BackColor = Color.Black;
            ForeColor = Color.White;

            xSpan.SpanChanged += new SpanChangeEventHandler(OnXSpanChanged);
            xSpan2.SpanChanged += new SpanChangeEventHandler(OnXSpanChanged);
            ySpan.SpanChanged += new SpanChangeEventHandler(OnYSpanChanged);
            ySpan2.SpanChanged += new SpanChangeEventHandler(OnYSpanChanged);
        }

        #region Public Properties

        /// <summary>
        /// The cursors and other adornments of this graph (the XAML content).
        /// </summary>
        public GraphAdornmentCollection Cursors
        {
            get
            {
                return cursors;
            }
        }

        public Span XSpan
        {
            get
            {
                return xSpan;
            }
        }

        public Span YSpan
        {
            get
            {
                return ySpan;
            }
        }

        public Span XSpan2
        {
            get
            {
                return xSpan2;
            }
        }

        public Span YSpan2
        {
            get
            {
                return ySpan2;
            }
        }

        /// <summary>
        /// The plot area in control pixels: the client area less room for the axis labels that
        /// have a formatter.
        /// </summary>
        public Rectangle GraphBounds
        {
            get
            {
                Rectangle client = ClientRectangle;
                int left = leftVerticalAxisFormat != null ? LABEL_WIDTH : MARGIN;
                int right = rightVerticalAxisFormat != null ? LABEL_WIDTH : MARGIN;
                int top = topHorizontalAxisFormat != null ? Font.Height + MARGIN : MARGIN;

                return new Rectangle(client.X + left, client.Y + top,
                    Math.Max(0, client.Width - left - right), Math.Max(0, client.Height - top - MARGIN));
            }
        }

        /// <summary>
        /// Formats the labels above the plot area (primary X axis).
        /// </summary>
        public FormatAxisDel TopHorizontalAxisFormat
        {
            get
            {
                return topHorizontalAxisFormat;
            }
            set
            {
                topHorizontalAxisFormat = value;
                DoRender();
            }
        }

        /// <summary>
        /// Formats the labels left of the plot area (primary Y axis).
        /// </summary>
        public FormatAxisDel LeftVerticalAxisFormat
        {
            get
            {
                return leftVerticalAxisFormat;
            }
            set
            {
                leftVerticalAxisFormat = value;
                DoRender();
            }
        }

        /// <summary>
        /// Formats the labels right of the plot area (secondary Y axis).
        /// </summary>
        public FormatAxisDel RightVerticalAxisFormat
        {
            get
            {
                return rightVerticalAxisFormat;
            }
            set
            {
                rightVerticalAxisFormat = value;
                DoRender();
            }
        }

        /// <summary>
        /// Number of divisions of the Y axis by horizontal grid lines; 0 draws no grid.
        /// </summary>
        public int GridLinesHorizontal
        {
            get
            {
                return gridLinesHorizontal;
            }
            set
            {
                gridLinesHorizontal = value;
                DoRender();
            }
        }

        public Color GridColor
        {
            get
            {
                return gridColor;
            }
            set
            {
                gridColor = value;
                DoRender();
            }
        }

        public Color BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                borderColor = value;
                DoRender();
            }
        }

        /// <summary>
        /// Colour of the grid lines through the middle of the plot area.
        /// </summary>
        public Color GridCenterColor
        {
            get
            {
                return gridCenterColor;
            }
            set
            {
                gridCenterColor = value;
                DoRender();
            }
        }

        /// <summary>
        /// Whether dragging with the left button across the plot area zooms the X axis to the
        /// dragged range.
        /// </summary>
        public bool DragZoomEnabled
        {
            get
            {
                return dragZoomEnabled;
            }
            set
            {
                dragZoomEnabled = value;
            }
        }

        /// <summary>
        /// Whether the mouse wheel zooms the X axis around the mouse position.
        /// </summary>
        public bool WheelZoomEnabled
        {
            get
            {
                return wheelZoomEnabled;
            }
            set
            {
                wheelZoomEnabled = value;
            }
        }

        #endregion

        #region Plots and adornments

        /// <summary>
        /// Adds a plot; its buffer is allocated at once if the device exists.
        /// </summary>
        public void AddPlot(IPlot plot)
        {
            if (plots.Contains(plot))
            {
                return;
            }
            plots.Add(plot);
            if (d3dDevice != null)
            {
                plot.AllocateD3DBuffer(d3dDevice);
            }
            plot.ComputePointsNeeded = true;
            DoRender();
        }

        /// <summary>
        /// Removes a plot and releases its buffer.
        /// </summary>
        public void RemovePlot(IPlot plot)
        {
            if (plots.Remove(plot))
            {
                if (d3dDevice != null)
                {
                    plot.DestroyD3DBuffer(d3dDevice);
                }
                DoRender();
            }
        }

        internal void AddAdornment(GraphAdornment adornment)
        {
            adornments.Add(adornment);
            if (d3dDevice != null)
            {
                adornment.AllocateD3DResources(d3dDevice);
            }
            DoRender();
        }

        internal void RemoveAdornment(GraphAdornment adornment)
        {
            if (adornments.Remove(adornment))
            {
                if (d3dDevice != null)
                {
                    adornment.DestroyD3DResources(d3dDevice);
                }
                DoRender();
            }
        }

        #endregion

        #region Coordinate conversions

        /// <summary>
        /// Converts a primary X axis value to pixels from the left of the plot area.
        /// </summary>
        public float ConvertFromXAxisToGraphBounds(float x)
        {
            return (float)((x - xSpan.Start) / xSpan.Width * GraphBounds.Width);
        }

        /// <summary>
        /// Converts a primary X axis value to pixels from the left of the control.
        /// </summary>
        public float ConvertFromXAxisToControlBounds(float x)
        {
            return GraphBounds.X + ConvertFromXAxisToGraphBounds(x);
        }

        /// <summary>
        /// Converts a primary Y axis value to pixels from the top of the control.
        /// </summary>
        public float ConvertFromYAxisToControlBounds(float y)
        {
            Rectangle bounds = GraphBounds;
            return (float)(bounds.Bottom - (y - ySpan.Start) / ySpan.Width * bounds.Height);
        }

        /// <summary>
        /// Converts pixels from the left of the plot area to a primary X axis value.
        /// </summary>
        public double ConvertToXAxisFromGraphBounds(double x)
        {
            return xSpan.Start + x * xSpan.Width / GraphBounds.Width;
        }

        /// <summary>
        /// Converts pixels from the left of the control to a primary X axis value.
        /// </summary>
        public double ConvertToXAxisFromControlBounds(int x)
        {
            return ConvertToXAxisFromGraphBounds(x - GraphBounds.X);
        }

        /// <summary>
        /// The World transform that maps values of the given axes into GraphBounds in clip space
        /// (the View and Projection transforms stay identity). z maps to 0.5 - z, so a larger z is
        /// nearer.
        /// </summary>
        private Matrix AxisTransform(Span xs, Span ys)
        {
            Rectangle bounds = GraphBounds;
            float w = Math.Max(1, ClientRectangle.Width);
            float h = Math.Max(1, ClientRectangle.Height);
            double xWidth = xs.Width > 0 ? xs.Width : 1;
            double yWidth = ys.Width > 0 ? ys.Width : 1;

            float ax = (float)(2.0 * bounds.Width / (w * xWidth));
            float ay = (float)(2.0 * bounds.Height / (h * yWidth));
            float cx = (float)(-1.0 + 2.0 * bounds.X / w - xs.Start * ax);
            float cy = (float)(1.0 - 2.0 * bounds.Bottom / h - ys.Start * ay);

            return Matrix.Multiply(Matrix.Scaling(ax, ay, -1), Matrix.Translation(cx, cy, 0.5f));
        }

        #endregion

        #region Device resources

        protected override void OnDeviceCreated()
        {
            // The base re-enters this method on the UI thread when called from another thread.
            if (!InvokeRequired)
            {
                AllocateResources();
            }
            base.OnDeviceCreated();
        }

        protected override void OnDeviceReInitialized()
        {
            if (!InvokeRequired)
            {
                AllocateResources();
            }
            base.OnDeviceReInitialized();
        }

        protected override void OnDeviceReInitializing()
        {
            // Default-pool resources must all be released before the device can be reset.
            if (!InvokeRequired)
            {
                DestroyResources();
            }
            base.OnDeviceReInitializing();
        }

        protected override void OnDeviceDisposing()
        {
            if (!InvokeRequired)
            {
                DestroyResources();
            }
            base.OnDeviceDisposing();
        }

        private void AllocateResources()
        {
            if (d3dDevice == null)
            {
                return;
            }
            if (vbGrid == null)
            {
                vbGrid = new VertexBuffer(d3dDevice, NUM_GRID_VERTICES * Marshal.SizeOf(typeof(PositionColorVertex)),
                    Usage.WriteOnly, PositionColorVertex.Format, Pool.Default);
            }
            if (dxFont == null)
            {
                dxFont = new SlimDX.Direct3D9.Font(d3dDevice, Font);
            }
            if (fontSprite == null)
            {
                fontSprite = new Sprite(d3dDevice);
            }

            foreach (IPlot plot in plots)
            {
                plot.AllocateD3DBuffer(d3dDevice);
                plot.ComputePointsNeeded = true;
            }
            foreach (GraphAdornment adornment in adornments)
            {
                adornment.AllocateD3DResources(d3dDevice);
            }
        }

        private void DestroyResources()
        {
            if (d3dDevice == null)
            {
                return;
            }
            foreach (GraphAdornment adornment in adornments)
            {
                adornment.DestroyD3DResources(d3dDevice);
            }
            foreach (IPlot plot in plots)
            {
                plot.DestroyD3DBuffer(d3dDevice);
            }

            if (vbGrid != null)
            {
                vbGrid.Dispose();
                vbGrid = null;
            }
            if (dxFont != null)
            {
                dxFont.Dispose();
                dxFont = null;
            }
            if (fontSprite != null)
            {
                fontSprite.Dispose();
                fontSprite = null;
            }
        }

        #endregion

        #region Render loop

        /// <summary>
        /// Nothing else starts the render loop, so the graph starts it once it has a window with
        /// a size.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            StartRenderLoopWhenReady();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            StartRenderLoopWhenReady();
        }

        private void StartRenderLoopWhenReady()
        {
            // StartRenderLoop itself does nothing while the loop runs.
            if (IsHandleCreated && !IsDisposed && ClientRectangle.Width > 0 && ClientRectangle.Height > 0)
            {
                StartRenderLoop();
            }
        }

        /// <summary>
        /// Draws the grid, the plots, the adornments and the axis labels.
        /// </summary>
        protected override void OnRender()
        {
            // Lines carry their own colour and no normals; the base turns lighting on.
            d3dDevice.SetRenderState(RenderState.Lighting, false);

            Matrix world = AxisTransform(xSpan, ySpan);
            d3dDevice.SetTransform(TransformState.World, world);
            RenderGrid();

            foreach (IPlot plot in plots)
            {
                if (!plot.Visible)
                {
                    continue;
                }
                if (plot.ComputePointsNeeded)
                {
                    plot.ComputePointsNeeded = false;
                    plot.ComputePoints(plot.UseXAxis2 ? xSpan2 : xSpan);
                }
                if (plot.VertexBuffer == null || plot.NumLines < 1)
                {
                    continue;
                }
                d3dDevice.SetTransform(TransformState.World,
                    AxisTransform(plot.UseXAxis2 ? xSpan2 : xSpan, plot.UseYAxis2 ? ySpan2 : ySpan));
                d3dDevice.SetStreamSource(0, plot.VertexBuffer, 0, plot.VertexSize);
                d3dDevice.VertexFormat = plot.VertexFormat;
                d3dDevice.DrawPrimitives(PrimitiveType.LineStrip, 0, plot.NumLines);
            }

            foreach (GraphAdornment adornment in adornments)
            {
                d3dDevice.SetTransform(TransformState.World, world);
                adornment.Render(d3dDevice);
            }

            RenderLabels();

            base.OnRender();
        }

        /// <summary>
        /// Draws the border, the grid lines and the drag-zoom band as a line list behind the
        /// plots (z = -0.1).
        /// </summary>
        private void RenderGrid()
        {
            if (vbGrid == null)
            {
                return;
            }

            int count = 0;
            double x0 = xSpan.Start, x1 = xSpan.Stop, y0 = ySpan.Start, y1 = ySpan.Stop;

            int divisions = Math.Min(gridLinesHorizontal, 50);
            for (int i = 1; i < divisions; i++)
            {
                double y = y0 + i * (y1 - y0) / divisions;
                count = AddLine(count, x0, y, x1, y, 2 * i == divisions ? gridCenterColor : gridColor);
            }
            if (divisions > 0)
            {
                for (int i = 1; i < GRID_DIVISIONS_VERTICAL; i++)
                {
                    double x = x0 + i * (x1 - x0) / GRID_DIVISIONS_VERTICAL;
                    count = AddLine(count, x, y0, x, y1, 2 * i == GRID_DIVISIONS_VERTICAL ? gridCenterColor : gridColor);
                }
            }

            count = AddLine(count, x0, y0, x1, y0, borderColor);
            count = AddLine(count, x1, y0, x1, y1, borderColor);
            count = AddLine(count, x1, y1, x0, y1, borderColor);
            count = AddLine(count, x0, y1, x0, y0, borderColor);

            if (zooming)
            {
                double start = ConvertToXAxisFromControlBounds(zoomStartX);
                double end = ConvertToXAxisFromControlBounds(zoomEndX);
                count = AddLine(count, start, y0, start, y1, borderColor);
                count = AddLine(count, end, y0, end, y1, borderColor);
            }

            DataStream stm = vbGrid.Lock(0, 0, LockFlags.None);
            stm.WriteRange(verticesGrid, 0, count);
            vbGrid.Unlock();

            d3dDevice.SetStreamSource(0, vbGrid, 0, Marshal.SizeOf(typeof(PositionColorVertex)));
            d3dDevice.VertexFormat = PositionColorVertex.Format;
            d3dDevice.DrawPrimitives(PrimitiveType.LineList, 0, count / 2);
        }

        private int AddLine(int index, double xa, double ya, double xb, double yb, Color color)
        {
            uint argb = (uint)color.ToArgb();
            verticesGrid[index] = new PositionColorVertex { x = (float)xa, y = (float)ya, z = -0.1f, Color = argb };
            verticesGrid[index + 1] = new PositionColorVertex { x = (float)xb, y = (float)yb, z = -0.1f, Color = argb };
            return index + 2;
        }

        /// <summary>
        /// Draws the axis labels: above the plot area at the vertical grid lines (as many as fit),
        /// and left and right of it at the horizontal grid lines.
        /// </summary>
        private void RenderLabels()
        {
            if (dxFont == null)
            {
                return;
            }

            Rectangle bounds = GraphBounds;
            int argb = ForeColor.ToArgb();
            fontSprite.Begin(SpriteFlags.AlphaBlend);

            FormatAxisDel top = topHorizontalAxisFormat;
            if (top != null)
            {
                int step = 1;
                for (int i = 0; i <= GRID_DIVISIONS_VERTICAL; i += step)
                {
                    double x = xSpan.Start + i * xSpan.Width / GRID_DIVISIONS_VERTICAL;
                    string s = top(x);
                    Rectangle r = dxFont.MeasureString(fontSprite, s, DrawTextFormat.Center);
                    // Labels that would overlap their neighbours are thinned out.
                    step = Math.Max(step, (int)Math.Ceiling((r.Width + 10.0) * GRID_DIVISIONS_VERTICAL / Math.Max(1, bounds.Width)));
                    r.X = Math.Max(0, Math.Min(ClientRectangle.Width - r.Width,
                        (int)ConvertFromXAxisToControlBounds((float)x) - r.Width / 2));
                    r.Y = bounds.Y - r.Height - 2;
                    dxFont.DrawString(fontSprite, s, r, DrawTextFormat.Center, argb);
                }
            }

            int divisions = Math.Max(1, Math.Min(gridLinesHorizontal, 50));
            FormatAxisDel left = leftVerticalAxisFormat;
            FormatAxisDel right = rightVerticalAxisFormat;
            // The right labels read the secondary Y axis, or the primary one while the secondary
            // has no range.
            Span rightSpan = ySpan2.Width > 0 ? ySpan2 : ySpan;
            for (int i = 0; i <= divisions; i++)
            {
                if (left != null)
                {
                    double y = ySpan.Start + i * ySpan.Width / divisions;
                    string s = left(y);
                    Rectangle r = dxFont.MeasureString(fontSprite, s, DrawTextFormat.Left);
                    r.X = bounds.X - r.Width - 3;
                    r.Y = (int)ConvertFromYAxisToControlBounds((float)y) - r.Height / 2;
                    dxFont.DrawString(fontSprite, s, r, DrawTextFormat.Left, argb);
                }
                if (right != null)
                {
                    double y = rightSpan.Start + i * rightSpan.Width / divisions;
                    string s = right(y);
                    Rectangle r = dxFont.MeasureString(fontSprite, s, DrawTextFormat.Left);
                    r.X = bounds.Right + 3;
                    r.Y = bounds.Bottom - (int)(i * (double)bounds.Height / divisions) - r.Height / 2;
                    dxFont.DrawString(fontSprite, s, r, DrawTextFormat.Left, argb);
                }
            }

            fontSprite.End();
        }

        #endregion

        #region Spans

        private void OnXSpanChanged(Span sender, SpanEventArgs args)
        {
            foreach (IPlot plot in plots)
            {
                if ((plot.UseXAxis2 ? xSpan2 : xSpan) == sender)
                {
                    plot.ComputePointsNeeded = true;
                }
            }
            foreach (GraphAdornment adornment in adornments)
            {
                adornment.OnXSpanChanged();
            }
            DoRender();
        }

        private void OnYSpanChanged(Span sender, SpanEventArgs args)
        {
            foreach (GraphAdornment adornment in adornments)
            {
                adornment.OnYSpanChanged();
            }
            DoRender();
        }

        #endregion

        #region Input

        // Each input is handed to every adornment; the graph's own action (zoom) runs only when
        // none of them handled it. The base methods still raise the WinForms events.

        protected override void OnMouseDown(MouseEventArgs e)
        {
            bool handled = false;
            foreach (GraphAdornment adornment in adornments.ToArray())
            {
                adornment.OnMouseDown(e, ref handled);
            }
            if (!handled && dragZoomEnabled && e.Button == MouseButtons.Left && GraphBounds.Contains(e.Location))
            {
                zooming = true;
                zoomStartX = zoomEndX = e.X;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            bool handled = false;
            foreach (GraphAdornment adornment in adornments.ToArray())
            {
                adornment.OnMouseMove(e, ref handled);
            }
            if (zooming && !handled)
            {
                Rectangle bounds = GraphBounds;
                zoomEndX = Math.Max(bounds.Left, Math.Min(bounds.Right, e.X));
                DoRender();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            bool handled = false;
            foreach (GraphAdornment adornment in adornments.ToArray())
            {
                adornment.OnMouseUp(e, ref handled);
            }
            if (zooming && e.Button == MouseButtons.Left)
            {
                zooming = false;
                // A short drag is a click, which the views use to place the cursor.
                if (!handled && Math.Abs(zoomEndX - zoomStartX) >= MIN_ZOOM_DRAG)
                {
                    double start = ConvertToXAxisFromControlBounds(Math.Min(zoomStartX, zoomEndX));
                    double stop = ConvertToXAxisFromControlBounds(Math.Max(zoomStartX, zoomEndX));
                    xSpan.SetSpan((start + stop) / 2, stop - start);
                }
                DoRender();
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Each wheel step halves (forward) or doubles (back) the X span, keeping the value under
        /// the mouse in place.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (wheelZoomEnabled && e.Delta != 0 && GraphBounds.Contains(e.Location))
            {
                double at = ConvertToXAxisFromControlBounds(e.X);
                double factor = e.Delta > 0 ? 0.5 : 2.0;
                xSpan.SetSpan(at + (xSpan.Center - at) * factor, xSpan.Width * factor);
            }
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Keys reach the adornments first through ProcessKey; a key one of them handles (the
        /// cursor's Left and Right) is consumed here and raises no KeyDown.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool handled = false;
            foreach (GraphAdornment adornment in adornments.ToArray())
            {
                adornment.ProcessKey(keyData, ref handled);
            }
            return handled || base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool handled = false;
            foreach (GraphAdornment adornment in adornments.ToArray())
            {
                adornment.OnKeyDown(e, ref handled);
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            bool handled = false;
            foreach (GraphAdornment adornment in adornments.ToArray())
            {
                adornment.OnKeyUp(e, ref handled);
            }
            base.OnKeyUp(e);
        }

        #endregion
    }
}
