using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using SlimDX;
using SlimDX.Direct3D9;


using VALRADOR.Windows.DirectX.Direct3D9;

using Font = System.Drawing.Font;

namespace VALRADOR.Windows.DirectX.Graph
{
    public class D3DGraphCursor : GraphAdornment , IDisposable
    {
        #region Types

        //
        // Orientation of the cursor
        public enum CursorOrientation : int { Vertical, Horizontal };

        [Flags]
        public enum CursorStyle : byte
        {
            None = 0,

            /// <summary>
            /// Display the arrow portion of the cursor.
            /// </summary>
            Arrow = 1,

            /// <summary>
            /// Display the bar portion of the cursor.
            /// </summary>
            Bar = 2, 

            /// <summary>
            /// Display the text portion of the cursor.
            /// </summary>
            Text = 4,

            /// <summary>
            /// Same as Arrow + Bar
            /// </summary>
            ArrowAndBar = Arrow | Bar ,

            /// <summary>
            /// Same as Arrow + Text
            /// </summary>
            ArrowAndText = Arrow | Text ,

            ArrowBarAndText = Arrow | Bar | Text
        };

        #endregion
        
        #region Properties

        /// <summary>
        /// There are six triangles: two per arrow arm and two for the shaft. ComputeArrow fills
        /// exactly three vertices per triangle.
        /// </summary>
        protected virtual int NUM_ARROW_PRIMITIVES
        {
            get { return 6; }
        }

        /// <summary>
        /// This is capacity for up to 100 dashes, two vertices each.
        /// </summary>
        protected virtual int NUM_LINE_VERTICES
        {
            get { return 200; }
        }

        protected virtual int NUM_ARROW_VERTICES
        {
            get { return 3 * NUM_ARROW_PRIMITIVES; }
        }

        protected virtual VertexFormat ARROW_VERTEX_FORMAT
        {
            get { return VertexFormat.Position | VertexFormat.Diffuse ; }
        }

        protected virtual int LINE_VERTEX_SIZE
        {
            get { return Marshal.SizeOf(typeof(PositionColorVertex)); }
        }

        protected virtual int ARROW_VERTEX_SIZE
        {
            get { return Marshal.SizeOf(typeof(PositionColorVertex)); }
        }

        #endregion

        #region Events

        public event EventHandler XChanged;
        /// <summary>
        /// The graph is asked to redraw before handlers run. The Y change does not request a
        /// redraw.
        /// </summary>
        protected void OnXChanged()
        {
            // Do we have a graph yet?
            if (graph != null)
            {
                // GraphControl supposedly has a Graph that owns it.
                // Instruct graph to do a render
                graph.DoRender();
            }

            // Inform any event handlers that the value of X has changed.
            EventHandler eh = XChanged;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        public event EventHandler YChanged;

        protected void OnYChanged()
        {
            // Inform any event handlers that the value of Y has changed.
            EventHandler eh = YChanged;
            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Protected data

        //
        // Whether the GraphCursor is visible on the screen or not.
        protected bool visible = true;

        //
        // Defines whether this is a bar or line cursor (vertical or horizontal)
        protected CursorOrientation orientation;

        //
        // What style of arrow, box, or text will be displayed on the 
        //	cursor
        protected CursorStyle style;

        //
        // Color to render this cursor in
        protected Color color;

        //
        // format for the arrow
        protected ArrowFormat arrowFmt;

        //
        // font for displaying the text
        protected Font font;

        //
        // delegate for formatting cursor text
        protected FormatCursorTextDel textFormatDel;

        //
        // font used to draw cursor text on the screen
        protected SlimDX.Direct3D9.Font dxFont;
        protected Sprite fontSprite;

        //
        // Vertex buffer to hold the cursors line segment
        protected VertexBuffer vbLine;

        //
        // Vertex buffer to hold the vertices to render the arrow
        protected VertexBuffer vbArrow;

        //
        // The array of line vertices
        protected PositionColorVertex[] verticesLine;

        //
        // The array of arrow vertices
        protected PositionColorVertex[] verticesArrow;

        //
        // The selected function
        protected IFunction selectedFunction;

        //
        // Location (in the current axis coordinate system) of the cursor
        protected double x;

        //
        // For horizontal cursors, the location along the Y axis
        protected double y;

        //
        // If true, use the X Axis 2 to position arrow and bar
        protected bool useXAxis2;

        //
        // If true, use the Y Axis 2 to position arrow and bar
        protected bool useYAxis2;
        
        //
        // Flags to track whether we should compute new vertices
        //  for the arrow or line segment because the value or span have changed
        protected bool yChanged;
        protected bool xChanged;

        //
        // the number of lines displayed for the bar.
        protected int numBarLines;

        //
        // mouse tracking for controlling cursor location with
        //  the mouse
        protected bool moving;
        protected Point mouseDownPt;
        protected double mouseDownVal;

        //
        // key tracking to be able to distinguish the first key down event from
        //  repeating events
        protected bool keyRepeating = false;

        //
        // rotation of the arrow
        protected float arrowRotation;

        #endregion

        #region Public Properties

        public override bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;

                //
                // If we show the arrow we want to make sure that it is in
                //  the correct location
                if (value)
                {
                    xChanged = true;
                    yChanged = true;
                }
            }
        }

        
        public CursorStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                if (style != value)
                {
                    style = value;
                    xChanged = true;
                    yChanged = true;
                }
            }
        }

        /// <summary>
        /// Specifies whether the cursor is horizontal or vertical 
        /// </summary>
        public CursorOrientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                if (orientation != value)
                {
                    orientation = value;
                    xChanged = true;
                    yChanged = true;
                }
            }
        }

        /// <summary>
        /// Color to render the cursor in
        /// </summary>
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                if (value != color)
                {
                    color = value;
                    xChanged = true;
                    yChanged = true;
                }
            }
        }

        /// <summary>
        /// Describes how to render the arrow portion of the cursor
        /// </summary>
        public ArrowFormat ArrowFormat
        {
            get
            {
                return arrowFmt;
            }
            set
            {
                arrowFmt = value ;
            }
        }

        /// <summary>
        /// Property that can be set so that the client can format how the text is displayed.
        /// </summary>
        public FormatCursorTextDel CursorTextFormat
        {
            get
            {
                return textFormatDel;
            }
            set
            {
                textFormatDel = value;
            }
        }

        /// <summary>
        /// Function that is "selected" and that the arrow will be positioned by
        ///  looking at the y value of the function at the x location equal to the cursor's x 
        ///  location.
        /// </summary>
        public IFunction SelectedFunction
        {
            get
            {
                return selectedFunction;
            }
            set
            {
                selectedFunction = value;
            }
        }

        /// <summary>
        /// Change the x location of the cursor
        /// </summary>
        public double X 
        { 
            get
            {
                return x;
            }
            set
            {
                // Equals, unlike !=, treats NaN as equal to NaN, so assigning NaN twice does not
                // raise the event again.
                if (!x.Equals(value))
                {
                    // This setter reads graph without a null check, so the cursor must be attached
                    // to a graph before X is set.
                    Span span = useXAxis2 ? graph.XSpan2 : graph.XSpan ;

                    // Constrain the cursor to not leave the span of the current X axis
                    if (value > span.Max)
                    {
                        value = span.Max;
                    }
                    else if (value < span.Min)
                    {
                        value = span.Min;
                    }

                    x = value;
                    xChanged = true;
                    // The event fires after x is stored and before the view is scrolled. Handlers
                    // see the new X but the old view.
                    OnXChanged();

                    //
                    // If we're moving the slice past the edge of the span change the center
                    //  of the span so that the slice doesn't leave the axis

                    if (value <= span.Start)
                    {
                        span.Center = value + (span.Width / 2f);
                    }
                    else if (value >= span.Stop)
                    {
                        span.Center = value - (span.Width / 2f);
                    }
                }
            }
        }

        /// <summary>
        /// Change the y location of the cursor
        /// </summary>
        public double Y
        {
            get
            {
                return y;
            }
            set
            {
                // Y is not clamped and does not move the view.
                if (y != value)
                {
                    y = value;
                    yChanged = true;
                    OnYChanged();
                }
            }
        }

        /// <summary>
        /// bool value that determines whether the cursor uses the X value of the 
        ///  primary X axis Span or the secondary XSpan2
        /// </summary>
        public bool UseXAxis2
        {
            get
            {
                return useXAxis2;
            }
            set
            {
                useXAxis2 = value;
                xChanged = true;
            }
        }

        /// <summary>
        /// bool value that determines whether the cursor uses the Y value of the 
        ///  primary Y axis Span or the secondary YSpan2
        /// </summary>
        public bool UseYAxis2
        {
            get
            {
                return useYAxis2;
            }
            set
            {
                useYAxis2 = value;
                yChanged = true;
            }
        }

        /// <summary>
        /// Font used to display the cursor
        /// </summary>
        public Font Font
        {
            get
            {
                return font;
            }
            set
            {
                // A null font or the same font is ignored. The replaced font is disposed, so this
                // cursor owns every Font assigned to it.
                if (value != null && (value != font ))
                {
                    if (font != null)
                    {
                        font.Dispose();
                    }

                    font = value;
                }
            }
        }

        #endregion

        #region Constructors / Initializers

        /// <summary>
        /// Default constructor
        /// </summary>
        public D3DGraphCursor()
            : base()
        {
            //
            // Set defaults
            keyRepeating = false;
            graph = null;
            vbLine = null;
            vbArrow = null;
            dxFont = null;
            verticesLine = new PositionColorVertex[NUM_LINE_VERTICES];
            verticesArrow = new PositionColorVertex[NUM_ARROW_VERTICES];
            style = CursorStyle.ArrowAndBar;
            orientation = CursorOrientation.Vertical;
            color = Color.White;
            x = 0;
            y = 0;
            useXAxis2 = false;
            useYAxis2 = false;
            xChanged = true;
            yChanged = true;
            numBarLines = 0;
            moving = false;
            mouseDownPt = new Point();

            //
            // Set other defaults not derivable from above
            arrowFmt = new ArrowFormat();
            // The arrow takes the cursor's colour only once, here. Later Color changes do not
            // recolour the arrow.
            arrowFmt.Color = Color;
            arrowFmt.Thickness = 3;
            arrowFmt.halfWidth = 8;
            arrowFmt.Height = 25;
            font = new Font("Segoe UI", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
            // By default the label text follows the matching Y axis formatter.
            textFormatDel = new FormatCursorTextDel(DefaultCursorTextFormat);
        }

        #endregion

        #region Public Methods

        public virtual void ComputeVertices()
        {
            //
            // Sanity checks
            if ((graph == null) || (visible == false))
            {
                return;
            }

            Span xSpan = useXAxis2 ?
                (Span)this.graph.XSpan2.Clone() :
                (Span)this.graph.XSpan.Clone();

            Span ySpan = useYAxis2 ?
                (Span)this.graph.YSpan2.Clone() :
                (Span)this.graph.YSpan.Clone();

            if (orientation == CursorOrientation.Vertical)
            {
                //
                // If we're drawing the bar, we need to generate lines in the y dimension
                if ((style & CursorStyle.Bar) == CursorStyle.Bar)
                {
                    double dashStart = ySpan.Start ;

                    // One dash per 10 pixels of plot height, capped at half the vertex array
                    // because each dash needs two vertices. For example, a 650-pixel-high plot
                    // gives 65 dashes and 130 vertices, and anything over 2000 pixels stops at 100
                    // dashes. A plot under 10 pixels high gives zero dashes, so nothing is
                    // written, numBarLines becomes 0 and Render draws no bar.
                    int barCt = graph.GraphBounds.Height / 10;

                    if (barCt > (NUM_LINE_VERTICES >> 1))
                    {
                        barCt = (NUM_LINE_VERTICES >> 1);
                    }

                    double scaleY = ySpan.Width / barCt;
                    // Each dash covers 60% of one step and the remaining 40% is the gap before the
                    // next dash starts.
                    double targetY = 0.6 * scaleY;

                    for (int i = 0; i < barCt; ++i)
                    {

                        // Even slots hold the start of each dash and odd slots its end, which is
                        // the pairing a LineList expects.
                        verticesLine[i << 1] = new PositionColorVertex
                        {
                            x = (float)X,
                            y = (float)dashStart,
                            z = 0.0f,
                            Color = (uint)Color.ToArgb()
                        };

                        verticesLine[(i << 1) + 1] = new PositionColorVertex
                        {
                            x = (float)X,
                            y = (float)(dashStart + targetY),
                            z = 0.0f,
                            Color = (uint)Color.ToArgb()
                        };

                        dashStart += scaleY;
                    }

                    //
                    // Now update the vertex buffer to contain the updated vertex arrays
                    UpdateLineVertexBufferFromVertices((barCt << 1));

                    //
                    // Keep track of how many lines we just dropped so we don't
                    //  have to recompute them next frame
                    this.numBarLines = barCt;
                }
            }
            else if (orientation == CursorOrientation.Horizontal)
            {
                if ((style & CursorStyle.Bar) == CursorStyle.Bar)
                {
                    double dashStart = xSpan.Start;
                    // The dash count here comes from the span width in axis units, truncated to an
                    // int, not from pixels.
                    int barCt = (int)xSpan.Width / 10 ;

                    if (barCt > (NUM_LINE_VERTICES >> 1))
                    {
                        barCt = (NUM_LINE_VERTICES >> 1);
                    }

                    double scaleX = xSpan.Width / barCt;
                    double targetX = 0.6 * scaleX;

                    for (int i = 0; i < barCt; ++i)
                    {
                        verticesLine[i << 1] = new PositionColorVertex
                        {
                            x = (float)dashStart,
                            y = (float)Y,
                            z = 0.0f,
                            Color = (uint)Color.ToArgb()
                        };

                        verticesLine[(i << 1) + 1] = new PositionColorVertex
                        {
                            x = (float)(dashStart+targetX),
                            y = (float)Y,
                            z = 0.0f,
                            Color = (uint)Color.ToArgb()
                        };

                        dashStart += scaleX;
                    }

                    //
                    // Now update the vertex buffer to contain the updated vertex arrays
                    UpdateLineVertexBufferFromVertices((barCt << 1));

                    //
                    // Keep track of how many lines we just dropped so we don't
                    //  have to recompute them next frame
                    this.numBarLines = barCt;
                }
            }
        }

        protected virtual void ComputeArrow()
        {
            //
            // Sanity checks
            if ((graph == null) || (visible == false))
            {
                return;
            }
            if ((style & CursorStyle.Arrow) != CursorStyle.Arrow)
            {
                return;
            }

            if (orientation == CursorOrientation.Vertical)
            {
                // The arrow is built in pixel-sized units around the origin at its tip.
                // RenderArrow scales it into axis units and moves it to the cursor position.
                double s = 1 ;  // Scale factor along Y (or height) axis
                double r = 1 ;  // Distance to extend arms along X-axis
                // f equals the square root of 2 (about 1.414). With Thickness 3, the arms are
                // about 4.24 units thick measured vertically.
                double f = 2.0 / Math.Sqrt(2.0) ; // Factor to control thickness of bottom segment of the arm

                PositionColorVertex v0 = new PositionColorVertex
                        {
                            x = 0.0f,
                            y = 0.0f,
                            z = 0.0f,
                            Color = (uint)arrowFmt.Color.ToArgb()
                        };

                PositionColorVertex v1 = new PositionColorVertex
                        {
                            x = 0.0f,
                            y = (float)(0 + s * arrowFmt.Thickness * f),
                            z = 0.0f,
                            Color = (uint)arrowFmt.Color.ToArgb()
                        };
            
                PositionColorVertex v2 = new PositionColorVertex
                        {
                            x = (float)(0 + r * arrowFmt.halfWidth),
                            y = (float)(0 + s * arrowFmt.halfWidth ),
                            z = 0.0f,
                            Color = (uint)arrowFmt.Color.ToArgb()
                        };
                    
                PositionColorVertex v3 = new PositionColorVertex
                        {
                            x = (float)(0 + r * arrowFmt.halfWidth),
                            y = (float)(0 + s * (arrowFmt.halfWidth + arrowFmt.Thickness * f)),
                            z = 0.0f,
                            Color = (uint)arrowFmt.Color.ToArgb()
                        };

                PositionColorVertex v4 = new PositionColorVertex
                        {
                            x = (float)(0 - r * arrowFmt.halfWidth),
                            y = (float)(0 + s * arrowFmt.halfWidth ),
                            z = 0.0f,
                            Color = (uint)arrowFmt.Color.ToArgb()
                        };
                    
                PositionColorVertex v5 = new PositionColorVertex
                        {
                            x = (float)(0 - r * arrowFmt.halfWidth),
                            y = (float)(0 + s * (arrowFmt.halfWidth + arrowFmt.Thickness * f)),
                            z = 0.0f,
                            Color = (uint)arrowFmt.Color.ToArgb()
                        };

                PositionColorVertex shaftLowerLeft = new PositionColorVertex
                {
                    x = (float)(0 - r * arrowFmt.Thickness / 2.0),
                    y = (float)(0 + s * arrowFmt.halfWidth / 2.0),
                    z = 0.0f,
                    Color = (uint)arrowFmt.Color.ToArgb()
                };

                PositionColorVertex shaftUpperRight = new PositionColorVertex
                {
                    x = (float)(0 + r * arrowFmt.Thickness / 2.0),
                    y = (float)(0 + s * arrowFmt.Height),
                    z = 0.0f,
                    Color = (uint)arrowFmt.Color.ToArgb()
                };

                PositionColorVertex shaftUpperLeft = new PositionColorVertex
                {
                    x = (float)(0 - r * arrowFmt.Thickness / 2.0),
                    y = (float)(0 + s * arrowFmt.Height),
                    z = 0.0f,
                    Color = (uint)arrowFmt.Color.ToArgb()
                };

                PositionColorVertex shaftLowerRight = new PositionColorVertex
                {
                    x = (float)(0 + r * arrowFmt.Thickness / 2.0),
                    y = (float)(0 + s * arrowFmt.halfWidth / 2.0),
                    z = 0.0f,
                    Color = (uint)arrowFmt.Color.ToArgb()
                };

                // There are 18 vertices in a TriangleList, giving 6 triangles. Slots 0 to 11 are
                // the two slanted arms, each two triangles sharing the tip v0. Slots 12 to 17 are
                // the shaft, a quad running from halfWidth / 2 up to Height. NUM_ARROW_PRIMITIVES
                // and NUM_ARROW_VERTICES must stay in step with this table.
                verticesArrow[0] = verticesArrow[3] = verticesArrow[6] = verticesArrow[9] = v0;
                verticesArrow[1] = verticesArrow[11] = v1;
                verticesArrow[2] = verticesArrow[4] = v3;
                verticesArrow[5] = v2;
                verticesArrow[7] = v4;
                verticesArrow[8] = verticesArrow[10] = v5;

                // The shaft's lower and upper corners are offset by half the thickness on each
                // side of the centre line.
                verticesArrow[12] = verticesArrow[15] = shaftLowerLeft;
                verticesArrow[13] = shaftUpperLeft;
                verticesArrow[14] = verticesArrow[16] = shaftUpperRight;
                verticesArrow[17] = shaftLowerRight;

                this.UpdateArrowVertexBufferFromVertices(NUM_ARROW_VERTICES);
            }
        }

        protected virtual void UpdateLineVertexBufferFromVertices(int numVertices)
        {
            // Writes are skipped when the buffer is not allocated yet, for example before
            // AllocateD3DResources or after DestroyD3DResources. They are also skipped when the
            // count would overrun the buffer or form no line.
            if ((vbLine != null) &&
                (verticesLine != null) &&
                (numVertices > 1) &&
                (numVertices <= NUM_LINE_VERTICES))
            {
                DataStream stm = null;
                try
                {
                    // The whole buffer is locked even when fewer vertices are written. Vertices
                    // past numVertices keep their old contents and are not drawn.
                    stm = vbLine.Lock(0, LINE_VERTEX_SIZE * NUM_LINE_VERTICES, 0);
                    stm.WriteRange(this.verticesLine, 0, numVertices);
                }
                catch (Exception )
                {
                }
                finally
                {
                    try
                    {
                        // Unlock only when Lock returned a stream, so a failed lock is never
                        // paired with an unlock.
                        if (stm != null)
                        {
                            vbLine.Unlock();
                        }
                    }
                    catch (Exception )
                    {
                    }
                }
            }
        }

        protected virtual void UpdateArrowVertexBufferFromVertices(int numVertices)
        {
            if ((vbArrow != null) &&
                (verticesArrow != null) &&
                (numVertices > 1) &&
                (numVertices <= NUM_ARROW_VERTICES))
            {
                DataStream stm = null;
                try
                {
                    // Lock the vertex buffer, which is so we can rewrite it.
                    stm = vbArrow.Lock(0, ARROW_VERTEX_SIZE * NUM_ARROW_VERTICES, 0);

                    //
                    // Copy over the vertex array to the vertex buffer
                    stm.WriteRange(this.verticesArrow, 0, numVertices);
                }
                catch (Exception )
                {
                }
                finally
                {
                    try
                    {
                        if (stm != null)
                        {
                            this.vbArrow.Unlock();
                        }
                    }
                    catch (Exception )
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Render the text for the cursor.
        /// </summary>
        protected virtual void RenderText(double xVal, double yVal)
        {
            // The delegate is copied to a local, so a property change during rendering cannot swap
            // it between the null check and the call.
            FormatCursorTextDel prtFmtDel = this.textFormatDel;

            // This returns before Begin, so the sprite is never left open.
            if ((dxFont == null))
            {
                // Sanity checks
                return;
            }

            this.fontSprite.Begin(SpriteFlags.AlphaBlend);

            string s;
            if (prtFmtDel == null)
            {
                s = yVal.ToString() ;
            }
            else
            {
                s = prtFmtDel(xVal, yVal) ;
            }


            // Width and Height give the length that the string needs to be rendered on the screen
            System.Drawing.Rectangle r = dxFont.MeasureString(fontSprite, s, DrawTextFormat.Center);

            // The label is centred horizontally on the cursor and its bottom edge sits 3 pixels
            // above the value's screen position.
            r.X = (int)graph.ConvertFromXAxisToControlBounds((float)x) - r.Width / 2;
            r.Y = (int)graph.ConvertFromYAxisToControlBounds((float)yVal) - r.Height - 3;

            //
            // If we're rendering an arrow then we need to distance the text some distance
            //  above the arrow
            if ((Style & CursorStyle.Arrow) == CursorStyle.Arrow)
            {
                // When the arrow is shown, the label is lifted by the arrow's height so it sits
                // above the arrow's top rather than overlapping it.
                r.Y -= (int)arrowFmt.Height;
            }

            //
            // Be sure not to write past the right edge of the graph bounds
            if (r.X + r.Width + 3 > graph.GraphBounds.Right)
            {
                r.X = graph.GraphBounds.Right - r.Width - 3  ;
            }

            //
            // Be sure not to write past the left edge of the graph bounds
            if (r.X < graph.GraphBounds.X + 3)
            {
                r.X = graph.GraphBounds.X + 3 ;
            }

            dxFont.DrawString(fontSprite, s, r, DrawTextFormat.Center, Color.ToArgb());

            // This must pair with the Begin above on every path that reaches DrawString.
            fontSprite.End();
        }

        /// <summary>
        /// The formatter matches the Y axis the cursor follows, so the label reads the same as that
        /// axis's tick labels. The x argument is not used here.
        /// </summary>
        public string DefaultCursorTextFormat ( double x, double y)
        {
            FormatAxisDel fmtDel;

            if (useYAxis2)
            {
                fmtDel = graph.RightVerticalAxisFormat ;
            }
            else
            {
                fmtDel = graph.LeftVerticalAxisFormat ;
            }

            if (fmtDel != null)
            {
                return fmtDel(y) ;
            }

            return y.ToString();
        }

        protected virtual void RenderArrow(Device d3dDevice, double yVal)
        {
            //
            // Get how the axes will render in screen coordinates
            Span xSpan = useXAxis2 ?
                (Span)graph.XSpan2.Clone() :
                (Span)graph.XSpan.Clone() ;

            Span ySpan = useYAxis2 ?
                (Span)graph.YSpan2.Clone() :
                (Span)graph.YSpan.Clone();

            //
            // Compute amount to scale up the arrow along the horizontal and vertical
            //  dimensions
            float yScaleFactor = (float)(ySpan.Width / graph.GraphBounds.Height);
            float xScaleFactor = (float)(xSpan.Width / graph.GraphBounds.Width);

            // 
            // Place the arrow a little bit towards the front of the plot so that
            //  it always renders on the front of the other stuff in the scene
            float arrowZAdvance = 0.10000001f ;
            // The arrow sits at z = 0.25, the same depth RenderLine uses for the bar.
            float arrowZLocation = 0.2f + (arrowZAdvance / 2.0f);

            //
            // Compute the amount to rotate the arrow head
            Matrix mtxOrig = d3dDevice.GetTransform(TransformState.World);
            this.arrowRotation = 0 ;
            Matrix mtxArrowRotation = Matrix.RotationY(this.arrowRotation);

            if (graph.Animating)
            {
                this.arrowRotation += (float)(6.0 / 180.0 * Math.PI) ;
            }
            if (this.arrowRotation >= (float)(360.0 / 180.0 * Math.PI) )
            {
                this.arrowRotation -= (float)(360.0 / 180.0 * Math.PI) ;
            }


            //
            // Compute the scaling matrix to scale the arrow with the graph and the
            //  arrow format
            Matrix mtxScale = Matrix.Scaling(
                xScaleFactor, 
                yScaleFactor, 
                arrowZAdvance / arrowFmt.Width);

            //
            // Matrix to translate the arrow to the correct X and Y positions on the graph
            //  also displace it a little bit towards the Z axis so that it hides the bar and
            //  text behind it.
            Matrix mtxTranslation = Matrix.Translation((float)X, (float)yVal , arrowZLocation   );

            // Perform the rotation of the arrow head
            Matrix mtxCombined = Matrix.Multiply(mtxArrowRotation, mtxScale) ;

            // Translate the arrow to the proper location
            mtxCombined = Matrix.Multiply(mtxCombined, mtxTranslation) ;

            // Multiply translation matrix by orientation which we use to do the camera motion.
            mtxCombined = Matrix.Multiply(mtxCombined, mtxOrig);

            //
            // Set the transformation matrix to the one we composed
            d3dDevice.SetTransform(TransformState.World, mtxCombined);


            d3dDevice.SetStreamSource(0, vbArrow, 0, ARROW_VERTEX_SIZE);
            d3dDevice.VertexFormat = ARROW_VERTEX_FORMAT;
            d3dDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, NUM_ARROW_PRIMITIVES);

            // Set the world matrix back to the original orientation matrix
            // so that the bar is rendered in the correct location
            d3dDevice.SetTransform(TransformState.World, mtxOrig);

        }

        protected virtual void RenderLine(Device d3dDevice)
        {
            // 
            // Place the bar a little bit towards the front of the plot so that
            //  it always renders on the front of the other stuff in the scene
            float barZAdvance = 0.10000001f;
            float barZLocation = 0.2f + (barZAdvance / 2.0f);

            Matrix mtxOrig = d3dDevice.GetTransform(TransformState.World) ;
            // The bar vertices are already in axis coordinates, so only the small z offset is
            // applied in front of the plot.
            Matrix mtxTranslation = Matrix.Translation(0.0f , 0.0f, barZLocation);
            Matrix mtxCombined = Matrix.Multiply(mtxTranslation , mtxOrig);
            d3dDevice.SetTransform(TransformState.World, mtxCombined);

            d3dDevice.SetStreamSource(0, vbLine, 0, LINE_VERTEX_SIZE);
            d3dDevice.VertexFormat = VertexFormat.Position | VertexFormat.Diffuse ;
            // With a LineList, the primitive count is the number of dashes, two vertices each.
            d3dDevice.DrawPrimitives(PrimitiveType.LineList, 0, numBarLines);

            d3dDevice.SetTransform(TransformState.World, mtxOrig );
        }

        #endregion

        #region GraphAdornment derived methods
        
        /// <summary>
        /// This can be called repeatedly. Each resource is created only when missing.
        /// </summary>
        public override void AllocateD3DResources(Device d3dDevice)
        {
            //
            // Create the vertex buffer
            if (vbLine == null)
            {
                // Default-pool buffers are lost when the device resets. DestroyD3DResources
                // releases them so this method can recreate them afterwards.
                this.vbLine = new VertexBuffer(
                    d3dDevice,
                    NUM_LINE_VERTICES * LINE_VERTEX_SIZE,
                    Usage.WriteOnly,
                    VertexFormat.Position | VertexFormat.Diffuse ,
                    Pool.Default);
            }

            if (vbArrow == null)
            {
                this.vbArrow = new VertexBuffer(
                    d3dDevice,
                    NUM_ARROW_VERTICES * ARROW_VERTEX_SIZE,
                    Usage.WriteOnly,
                    ARROW_VERTEX_FORMAT,
                    Pool.Default);
            }

            //
            // Create the font and the drawing context for the font
            if ((dxFont == null) && (this.Font != null))
            {
                // The Direct3D font is built from Font only when none exists. A Font assigned
                // later takes effect only after resources are destroyed and allocated again.
                dxFont = new SlimDX.Direct3D9.Font(d3dDevice, this.Font);
            }

            if (fontSprite == null)
            {
                fontSprite = new Sprite(d3dDevice);
            }

            //
            // Drop in initial lines of the bar part of the cursor if we had lines
            //  on the last go-round
            if (numBarLines > 0)
            {
                this.UpdateLineVertexBufferFromVertices(numBarLines << 1);
            }
        }

        public override void DestroyD3DResources(Device d3dDevice)
        {
            if (vbLine != null )
            {
                vbLine.Dispose();
                vbLine = null;
            }
            if (vbArrow != null )
            {
                vbArrow.Dispose();
                vbArrow = null;
            }
            if ( dxFont != null )
            {
                dxFont.Dispose();
                dxFont = null;
            }
            if ( fontSprite != null)
            {
                fontSprite.Dispose();
                fontSprite = null;
            }
        }

        #region GraphAdornment message handlers
        /// <summary>
        /// This only marks the cursor dirty. The recompute happens in the next Render.
        /// </summary>
        public override void OnXSpanChanged()
        {
            xChanged = true;
        }

        /// <summary>
        /// Someone changed the selected axis' Y Span and we probably need to recompute
        ///  our vertices.
        /// </summary>
        public override void OnYSpanChanged()
        {
            yChanged = true;
        }

        /// <summary>
        /// Called when user presses one of the mouse buttons over the Graph control
        /// </summary>
        public override void OnMouseDown(MouseEventArgs args, ref bool handled)
        {
            //
            // Sanity checks
            if (graph == null)
            {
                return;
            }

            //
            // Only care about left button being pressed
            if (args.Button != MouseButtons.Left)
            {
                return;
            }

            //
            // Remember where the mouse was down so we can offset the position
            //  of the cursor while we're moving it.
            mouseDownPt = new Point(args.X, args.Y);

            if (orientation == CursorOrientation.Vertical)
            {
                int nX = (int)(graph.ConvertFromXAxisToControlBounds((float)X));
                mouseDownVal = X;

                //
                // Has the user clicked on the cursor?
                if ((graph.GraphBounds.Contains(mouseDownPt)) &&
                    ((args.X >= (nX - 6)) && (args.X <= (nX + 6))))
                {
                    // Setting handled keeps other handlers from acting on this press while the
                    // cursor is being dragged.
                    moving = handled = true;
                }
            }
        }

        public override void OnMouseUp(MouseEventArgs args, ref bool handled)
        {
            if (moving)
            {
                handled = true;
            }
            // Moving is cleared on any button release, even when the press was not on the cursor.
            moving = false;
        }

        public override void OnMouseMove(MouseEventArgs args, ref bool handled)
        {
            //
            // Sanity checks
            if (graph == null)
            {
                return;
            }

            if (moving)
            {
                handled = true;

                if (orientation == CursorOrientation.Vertical)
                {
                    // Move the cursor along the horizontal axis
                    Span xSpan = useXAxis2 ?
                        (Span)graph.XSpan2.Clone() :
                        (Span)graph.XSpan.Clone();

                    // For example, a span 10 wide over 500 pixels gives 0.02 units per pixel, so a
                    // 50-pixel drag moves the cursor 1 unit from where it was grabbed.
                    double unitsPerPixel = xSpan.Width / graph.GraphBounds.Width;
                    // This goes through the X setter, so dragging is clamped to the span and
                    // scrolls the view at its edges.
                    this.X = mouseDownVal + (args.X - mouseDownPt.X) * unitsPerPixel;
                }
            }
        }

        public override void ProcessKey(Keys key, ref bool handled)
        {
            //
            // Sanity checks
            if (graph == null)
            {
                return;
            }

            if (key == Keys.Left)
            {
                Span xSpan = useXAxis2 ?
                    (Span)graph.XSpan2.Clone() :
                    (Span)graph.XSpan.Clone();

                double unitsPerPixel = xSpan.Width / graph.GraphBounds.Width;
                // One key press moves the cursor by one pixel's worth of axis units.
                this.X -= unitsPerPixel;
                handled = true;
            }
            else if (key == Keys.Right)
            {
                Span xSpan = useXAxis2 ?
                    (Span)graph.XSpan2.Clone() :
                    (Span)graph.XSpan.Clone();

                double unitsPerPixel = xSpan.Width / graph.GraphBounds.Width;
                this.X += unitsPerPixel;
                handled = true;
            }

            // A render is requested for every key, handled or not.
            graph.DoRender();
        }

        public override void OnKeyDown(KeyEventArgs e, ref bool handled )
        {
            base.OnKeyDown(e, ref handled);

            //
            // Sanity checks
            if (graph == null)
            {
                return;
            }

            if (e.KeyData == Keys.Left)
            {
                Span xSpan = useXAxis2 ?
                    (Span)graph.XSpan2.Clone() :
                    (Span)graph.XSpan.Clone();

                double unitsPerPixel = xSpan.Width / graph.GraphBounds.Width;

                // Step cursor over 3 pixels if the key is repeating, otherwise move 1 pixel
                if (keyRepeating)
                {
                    this.X -= unitsPerPixel * 3;
                }
                else
                {
                    this.X -= unitsPerPixel;
                    keyRepeating = true;
                }

                handled = true;
            }
            else if (e.KeyData == Keys.Right)
            {
                Span xSpan = useXAxis2 ?
                    (Span)graph.XSpan2.Clone() :
                    (Span)graph.XSpan.Clone();

                double unitsPerPixel = xSpan.Width / graph.GraphBounds.Width;

                // Step cursor over 3 pixels if the key is repeating, otherwise move 1 pixel
                if (keyRepeating)
                {
                    this.X += unitsPerPixel * 3;
                }
                else
                {
                    this.X += unitsPerPixel;
                    keyRepeating = true;
                }
                
                handled = true;
            }

            graph.DoRender();
        }

        public override void OnKeyUp(KeyEventArgs e, ref bool handled)
        {
            base.OnKeyUp(e, ref handled);

            // This resets stepping so the next press moves a single pixel again.
            keyRepeating = false;
        }

        #endregion

        public override void Render(Device d3dDevice)
        {
            if (xChanged || yChanged)
            {
                // The flags are cleared before recomputing, so a change raised during the
                // recompute is picked up next frame.
                xChanged = yChanged = false;
                //
                // something about our position or spans changed.  Recompute
                //  vertices
                ComputeVertices();

                // With a function selected, the arrow is rebuilt every frame whether or not
                // anything changed.
                if (selectedFunction != null)
                {
                    ComputeArrow();
                }
            }
            else if (selectedFunction != null)
            {
                ComputeArrow();
            }

            //
            // Sanity checks
            if ((graph == null) ||
                (d3dDevice == null) ||
                (visible == false))
            {
                return;
            }

            Span xSpan = (useXAxis2) ?
                    graph.XSpan2 :
                    graph.XSpan;

            // X stays within the span's Min and Max, but the view shows only Start to Stop. A
            // cursor outside the visible part is not drawn at all.
            if ((xSpan == null) ||
                (x > xSpan.Stop) || (x < xSpan.Start))
            {
                return;
            }

            //
            // If we're supposed to show the bar, render it now (when it has any dashes).
            if (((style & CursorStyle.Bar) == CursorStyle.Bar) && (numBarLines > 0))
            {
                RenderLine(d3dDevice);
            }
            
                 
            // If we're supposed to show the arrow or text, then we need
            //	to ask the selected function for the current value at this location.
            if (((style & (CursorStyle.Arrow | CursorStyle.Text)) != 0) && (selectedFunction != null))
            {
                // Our X location on the graph maps to what position in the graph bounds?
                int xIndex = (int)(graph.ConvertFromXAxisToGraphBounds((float)X));

                // Pre-set a default "current" data value
                double yVal = Y;

                // Try to read the function's peak value over this position's extent
                try
                {
                    yVal = selectedFunction.PeakYOverRange(graph.ConvertToXAxisFromGraphBounds(xIndex), graph.ConvertToXAxisFromGraphBounds(xIndex + 1));
                    if(double.IsNaN(yVal))
                    {
                        // Y is the fallback value whenever the function has no number at this
                        // position.
                        yVal = Y;
                    }
                }
                catch (Exception)
                {
                    // no problem.  we just did our best and will display the default "current" data value
                }

                // If we're supposed to show the arrow render it now.
                if ((style & CursorStyle.Arrow) == CursorStyle.Arrow)
                {
                    RenderArrow(d3dDevice, yVal);
                }

                // If we're supposed to show the cursor's text, render it now.
                if ((style & CursorStyle.Text) == CursorStyle.Text)
                {
                    RenderText(X,yVal);
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the font is released here. Device resources are released through
        /// DestroyD3DResources.
        /// </summary>
        public void Dispose()
        {
            if (font != null)
            {
                font.Dispose();

                font = null;
            }
        }

        #endregion
    }
}
