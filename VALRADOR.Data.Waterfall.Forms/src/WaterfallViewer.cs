using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VALRADOR.Data.Waterfall.Forms
{
    internal static class LinkedListExtension
    {
        /// <summary>
        /// Push/Pop work at the end (stack order); Queue adds at the end and Dequeue takes from the
        /// front (queue order). Pop, Peek and Dequeue throw on an empty list.
        /// </summary>
        public static T Pop<T>(this LinkedList<T> list)
        {
            var node = list.Last;
            list.RemoveLast();
            return node.Value;
        }

        public static T Peek<T>(this LinkedList<T> list)
        {
            return list.Last.Value;
        }

        public static void Push<T>(this LinkedList<T> list, T item)
        {
            list.AddLast(item);
        }

        public static void Queue<T>(this LinkedList<T> list, T item)
        {
            list.AddLast(item);
        }

        public static T Dequeue<T>(this LinkedList<T> list)
        {
            var node = list.First;
            list.RemoveFirst();
            return node.Value;
        }
    }

    public class ImageBlock
    {
        public ImageBlock(int width, int height)
        {
            Image = new Bitmap(width, height);
        }

        public Image Image { get; private set; }

        public BlockCoordinate BlockCoordinate { get; set; }

        public int Width
        {
            get
            {
                return Image.Width;
            }
        }

        public int Height
        {
            get
            {
                return Image.Height;
            }
        }

        public Rectangle SpectrogramBounds
        {
            get
            {
                // The block position is in block units, scaled by block size. For example, a
                // 256x64 block at (2,3) covers x 512 and y 192 onward.
                return
                    new Rectangle
                    (
                        Width * BlockCoordinate.X,
                        Height * BlockCoordinate.Y,
                        Width,
                        Height
                    );
            }
        }
    }

    public class WaterfallViewer : Control
    {
        private enum MouseDragMode
        {
            None,                     // Idling
            TraceCursorSelect,        // The mouse was clicked in spectrogram bounds, but not dragged.
            TraceCursorDrag,          // The mouse is being dragged, starting atop the trace cursor.
            Pan,                      // The mouse is being dragged, starting outside spectrogram bounds.
            FrequencySelectDragCreate,// The mouse is being dragged, creating a new frequency selection area.
            FrequencySelectDragLeft,  // The mouse is being dragged, moving the left bound of the frequency selection area.
            FrequencySelectDragCenter,// The mouse is being dragged, moving the center bound of the frequency selection area.
            FrequencySelectDragRight, // The mouse is being dragged, moving the right bound of the frequency selection area.
        }

        /// <summary>
        /// Immutable struct representing a frequency range to highlight.
        /// </summary>
        public struct FrequencyRange
        {
            /// <summary>
            /// Constructs a FrequencyRange given the center and width (Hz) as specified.
            /// </summary>
            private FrequencyRange(double center, double width)
                : this()
            {
                Center = center;
                Width = width;
            }

            /// <summary>
            /// Gets the start frequency for this structure.
            /// </summary>
            public double Start
            {
                get
                {
                    return Center - Width / 2.0;
                }
            }

            /// <summary>
            /// Gets the stop frequency for this structure.
            /// </summary>
            public double Stop
            {
                get
                {
                    return Center + Width / 2.0;
                }
            }

            /// <summary>
            /// Gets the center frequency for this structure.
            /// </summary>
            public double Center
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the width in Hz for this structure.
            /// </summary>
            public double Width
            {
                get;
                private set;
            }

            /// <summary>
            /// Constructs a FrequencyRange given start and stop points.
            /// </summary>
            /// <param name="start">Start of the range.</param>
            /// <param name="stop">End of the range.</param>
            /// <returns>Constructed range.</returns>
            public static FrequencyRange FromStartStop(double start, double stop)
            {
                // Equal start and stop is allowed and gives width 0. For example, start 100 and
                // stop 300 gives center 200 and width 200.
                if (stop < start)
                {
                    throw new ArgumentException();
                }

                return new FrequencyRange((start + stop) / 2.0, stop - start);
            }

            /// <summary>
            /// Constructs a FrequencyRange given center and width points.
            /// </summary>
            /// <param name="center">The center of the range.</param>
            /// <param name="width">The width of the range.</param>
            /// <returns>Constructed range.</returns>
            public static FrequencyRange FromCenterWidth(double center, double width)
            {
                // A zero width is allowed; only a negative width is rejected.
                if (width < 0)
                {
                    throw new ArgumentException();
                }

                return new FrequencyRange(center, width);
            }
        }

        // Colors & brushes
        private readonly Pen borderPen;
        private readonly Pen frequencySelectionBorderPen;
        private readonly Pen frequencySelectionCenterPen;
        private readonly SolidBrush frequencySelectionHighlightBrush;

        private bool enableFrequencySelection;  // Should the selection highlighter be enabled?
        private FrequencyRange selectedFrequencyRange;  // Currently selected frequency to highlight.
        private int selectedTraceIndex;         // The trace pointed to by the trace cursor.
        private Spectrogram spectrogram;        // The current Spectrogram this WaterfallViewer is displaying (or null).
        private Rectangle spectrogramBounds;    // The bounds in which the spectrogram is drawn in the control.

        private double startFrequency;      // The current starting frequency displayed.
        private double stopFrequency;       // The current ending frequency displayed.
        private int startTrace;             // The top line of the current spectrogram view.

        private WaterfallDataSource waterfall;

        /// <summary>Event triggered when the view (Start/StopFrequency or Trace) are changed.</summary>
        public event EventHandler ViewChanged;

        /// <summary>Event triggered when SelectedTraceIndex is changed.</summary>
        public event EventHandler SelectedTraceChanged;

        /// <summary>Event triggered when FrequencySelection is changed.</summary>
        public event EventHandler FrequencySelectionChanged;

        // Misc mouse variables
        private Point lastMousePoint = Point.Empty;
        private int minMouseWheelObservedDelta = 10000;
        private Point mouseDownPoint = Point.Empty;

        /// <summary>
        /// Constructs a new WaterfallViewer.
        /// </summary>
        public WaterfallViewer()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            spectrogramBounds = Rectangle.Empty;

            frequencySelectionHighlightBrush = new SolidBrush(Color.FromArgb(60, 255, 255, 255));
            frequencySelectionBorderPen = new Pen(Color.FromArgb(255, 255, 255), 1.0f);
            frequencySelectionCenterPen = new Pen(Color.FromArgb(255, 255, 255), 1.0f)
                                          {
                                              DashStyle = DashStyle.Dash
                                          };
            borderPen = new Pen(Brushes.Black, 1.0f);
        }

        /// <summary>
        /// Gets or sets the Spectrogram for this WaterfallViewer to display.
        /// </summary>
        public WaterfallDataSource Waterfall
        {
            get
            {
                return waterfall;
            }

            set
            {
                // The old spectrogram is unhooked before disposal so it cannot call back into this
                // control. StartTrace is reset before SetFrequency so the first view begins at the
                // top line.
                waterfall = value;

                if (spectrogram != null)
                {
                    spectrogram.ViewUpdated -= OnSpectrogramViewUpdated;
                    spectrogram.Dispose();
                    spectrogram = null;
                }

                if (waterfall != null)
                {
                    spectrogram = new Spectrogram(waterfall);
                    spectrogram.ViewUpdated += OnSpectrogramViewUpdated;
                    StartTrace = 0;

                    // The entire frequency view is selected to start
                    SetFrequency(waterfall.StartFrequency, waterfall.StopFrequency);
                }
            }
        }

        /// <summary>
        /// Gets the bounding rectangle for spectrogram display.
        /// </summary>
        public Rectangle SpectrogramBounds
        {
            get
            {
                return spectrogramBounds;
            }
        }

        /// <summary>
        /// Gets or sets whether the frequency selection indicator is displayed and frequency selection dragging is enabled.
        /// </summary>
        public bool EnableFrequencySelection
        {
            get
            {
                return enableFrequencySelection;
            }

            set
            {
                if (enableFrequencySelection != value)
                {
                    enableFrequencySelection = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Gets or sets the current frequency selection.
        /// </summary>
        public FrequencyRange FrequencySelection
        {
            get
            {
                return selectedFrequencyRange;
            }

            set
            {
                // Setting will invalidate the affected regions, update the
                // window to redraw that area, and notify any observers.
                Invalidate(GetFrequencySelectionBounds());
                selectedFrequencyRange = value;
                Invalidate(GetFrequencySelectionBounds());

                Update();
                OnSelectedFrequencyRangeChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the currently selected trace.  This value will be -1 if the trace cursor
        /// is disabled or off-screen.
        /// </summary>
        public int SelectedTraceIndex
        {
            get
            {
                return selectedTraceIndex;
            }

            set
            {
                if (selectedTraceIndex != value)
                {
                    selectedTraceIndex = value;

                    // -1 means "no cursor". It is stored and returned early, so no range check,
                    // pan, repaint or SelectedTraceChanged event happens for it.
                    if (selectedTraceIndex == -1)
                    {
                        return;
                    }

                    // Any other value must be a real trace index, 0 to Traces - 1, and needs a
                    // waterfall to be set.
                    if (value < 0 || value >= waterfall.Traces)
                    {
                        throw new ArgumentOutOfRangeException();
                    }

                    // The view is only panned when the new line falls outside it: above the top
                    // trace it pans up by the gap, below it pans down by the overshoot. Otherwise
                    // a repaint alone moves the cursor.
                    if (selectedTraceIndex - startTrace < 0)
                    {
                        Pan(0, selectedTraceIndex - startTrace);
                    }
                    else if (selectedTraceIndex >= startTrace + spectrogramBounds.Height)
                    {
                        Pan(0, selectedTraceIndex - (startTrace + spectrogramBounds.Height) + 1);
                    }
                    else
                    {
                        Refresh();
                    }

                    OnSelectedTraceChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of the topmost fully visible trace line.
        /// </summary>
        public int StartTrace
        {
            get
            {
                return startTrace;
            }

            set
            {
                startTrace = value;

                if (startTrace < 0)
                {
                    startTrace = 0;
                }

                // The top line is clamped to 0..Traces. This needs a waterfall to be set.
                if (startTrace > waterfall.Traces)
                {
                    startTrace = waterfall.Traces;
                }

                SetView();
            }
        }

        /// <summary>
        /// Gets the start frequency of the current viewing area.
        /// </summary>
        public double StartFrequency
        {
            get
            {
                // Converts the view's left column to Hz. For example, column 10 at 2 Hz per point
                // starting at 1000 Hz gives 1020 Hz.
                return spectrogram.ViewBounds.Left * spectrogram.Resolution + spectrogram.StartFrequency;
            }
        }

        /// <summary>
        /// Gets the end frequency of the current viewing area.
        /// </summary>
        public double StopFrequency
        {
            get
            {
                return spectrogram.ViewBounds.Right * spectrogram.Resolution + spectrogram.StartFrequency;
            }
        }

        /// <summary>
        /// Gets the {frequency step} per {fft point} value.
        /// </summary>
        public double Resolution
        {
            get
            {
                return spectrogram.Resolution;
            }
        }

        private MouseDragMode MouseDragState
        {
            get;
            set;
        }

        private bool disposed = false;

        /// <summary>
        /// Gets the rectangle in which the frequency selection indicator should be drawn.
        /// </summary>
        /// <returns>Bounds of the frequency selection indicator.</returns>
        private Rectangle GetFrequencySelectionBounds()
        {
            var left = FromFrequency(FrequencySelection.Start);
            var right = FromFrequency(FrequencySelection.Stop);
            var bounds = new Rectangle(left, spectrogramBounds.Y, right - left, spectrogramBounds.Height);

            // Inflate for good measure...that's the cost of drawing 3 stacked lines
            bounds.Inflate(1, 1);

            return bounds;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Paint our backdrop for good measure.
            using (Brush backgroundBrush = new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(backgroundBrush, e.ClipRectangle);
            }

            // If we've got a Spectrogram to give us data, then let's get it to draw onto our canvas.
            if (spectrogram != null)
            {
                // Get the portion of the spectrogram we're to update.
                var clipInWindowCoords = Rectangle.Intersect(e.ClipRectangle, spectrogramBounds);
                // The repaint clip is intersected with the drawing area, moved to spectrogram
                // coordinates, and limited to the image size, so DrawTo is only asked for pixels
                // it has.
                var clipInSpectrogramCoords = clipInWindowCoords;
                clipInSpectrogramCoords.Offset(-spectrogramBounds.X, -spectrogramBounds.Y);
                clipInSpectrogramCoords.Intersect(new Rectangle(0, 0, spectrogram.Width, spectrogram.Height));

                // Ok, associated Spectrogram, go crazy!
                spectrogram.DrawTo(e.Graphics, clipInWindowCoords.Location, clipInSpectrogramCoords);

                // Draw the frequency selection bounds, if they are visible and enabled.
                if (EnableFrequencySelection &&
                    Rectangle.Intersect(GetFrequencySelectionBounds(),
                                        e.ClipRectangle) != Rectangle.Empty)
                {
                    // From frequency to x coordinate
                    var fromFrMin = FromFrequency(FrequencySelection.Start);
                    var fromFrCenter = FromFrequency(FrequencySelection.Center);
                    var fromFrMax = FromFrequency(FrequencySelection.Stop);

                    // If the frequencies differ enough to get a rectangle box that isn't just a single pixel wide...
                    if (fromFrMax - fromFrMin > 1)
                    {
                        // ...fill in the highlight region and outline it.
                        e.Graphics.FillRectangle(frequencySelectionHighlightBrush,
                            fromFrMin,
                            spectrogramBounds.Y,
                            fromFrMax - fromFrMin,
                            SpectrogramBounds.Height);
                        e.Graphics.DrawLine(frequencySelectionBorderPen, fromFrMin, spectrogramBounds.Top, fromFrMin, spectrogramBounds.Bottom);
                        e.Graphics.DrawLine(frequencySelectionBorderPen, fromFrMax, spectrogramBounds.Top, fromFrMax, spectrogramBounds.Bottom);
                    }

                    // Then in any normal case, draw in the frequency center line.
                    e.Graphics.DrawLine(frequencySelectionCenterPen, fromFrCenter, spectrogramBounds.Top, fromFrCenter, spectrogramBounds.Bottom);
                }

                // Draw the selected trace cursor
                if (selectedTraceIndex != -1)
                {
                    // The cursor is drawn as a 3-pixel-tall outline (one row above the trace to
                    // one row below), relative to the top visible trace.
                    e.Graphics.DrawRectangle(Pens.Black, new Rectangle(spectrogramBounds.Left, selectedTraceIndex - startTrace - 1 + spectrogramBounds.Y, spectrogramBounds.Width - 1, 2));
                }
            }

            // Draw the border last to make sure it's always visible
            var borderBounds = new Rectangle(0, 0, Width - 1, Height - 1);
            e.Graphics.DrawRectangle(borderPen, borderBounds);

            // Pass off the rest to our base class.
            base.OnPaint(e);
        }

        /// <summary>
        /// Left empty because OnPaint fills the clip itself. Painting the background here as well
        /// would erase before each paint and cause flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // do nothing 
        }

        protected override void OnResize(EventArgs e)
        {
            // Before resizing, make sure we aren't too small...

            if (Width > 3 && Height > 3)
            {
                // Give bounds a little margin because the control is big enough.
                spectrogramBounds = new Rectangle(1, 1, Width - 2, Height - 2);
            }
            else
            {
                // Invalidate bounds to signal that we don't have a big enough window
                spectrogramBounds = Rectangle.Empty;
            }

            SetView();
            base.OnResize(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Regain focus
            Focus();

            // Record the location of the mouse (used later to determine drag starting points).
            mouseDownPoint = lastMousePoint = new Point(e.X, e.Y);

            // Default behavior for Left button down
            if (e.Button == MouseButtons.Left && spectrogramBounds.Contains(e.X, e.Y))
            {
                // Determine from context what to do on drag...

                // If ctrl is held...
                if (EnableFrequencySelection && (ModifierKeys & Keys.Control) == Keys.Control)
                {
                    // ... we're creating a new selection.
                    MouseDragState = MouseDragMode.FrequencySelectDragCreate;
                }
                // If the mouse is in the location of the trace cursor...
                else if (GetTraceCursorBounds().Contains(e.X, e.Y))
                {
                    // ... we're moving the trace cursor!
                    MouseDragState = MouseDragMode.TraceCursorDrag;
                }
                // If there is a frequency selection area, and we're...
                else if (EnableFrequencySelection &&
                    // ...over the center line...
                         AboutEqual(FromFrequency(FrequencySelection.Center), e.X))
                {
                    // ...we're dragging the center line
                    MouseDragState = MouseDragMode.FrequencySelectDragCenter;
                }
                // If there is a frequency selection area, and we're...
                else if (EnableFrequencySelection &&
                    // ...over the left line...
                         AboutEqual(FromFrequency(FrequencySelection.Start), e.X))
                {
                    // ...we're dragging the left line
                    MouseDragState = MouseDragMode.FrequencySelectDragLeft;
                }
                // If there is a frequency selection area, and we're...
                else if (EnableFrequencySelection &&
                    // ...over the right line...
                         AboutEqual(FromFrequency(FrequencySelection.Stop), e.X))
                {
                    // ...we're dragging the right line
                    MouseDragState = MouseDragMode.FrequencySelectDragRight;
                }
                // if we're inside the spectrogram bounds...
                else
                {
                    // ...this operation isn't really defined until we see if a drag occurs.
                    // we just allow mouse up to move the cursor, or mouse move to start panning.
                    MouseDragState = MouseDragMode.TraceCursorSelect;
                }
            }

            // Pass it off to our base class.
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // If we did no special mouse down tasks, but click down operated in a drag region,
            // and the mouse moves too far...
            if (MouseDragState == MouseDragMode.TraceCursorSelect &&
                Math.Abs(Math.Pow(mouseDownPoint.X - e.X, 2) + Math.Pow(mouseDownPoint.Y - e.Y, 2)) >=
                3.0 * 3.0)
            {
                // ...you've tried to start panning.
                MouseDragState = MouseDragMode.Pan;
            }

            // Note: this function is an entry point for state update & transition, as well as
            // setting the appropriate mouse cursor.

            // First, update the effect of the cursor.
            UpdateCursorEffect(e);

            // Second, from our current state, set the new value.
            HandleDragging(e);

            // Third, record required bits for next move.
            lastMousePoint = new Point(e.X, e.Y);

            // Lastly, pass the message on down the line for other useful processing.
            base.OnMouseMove(e);
        }

        private void OnSelectedFrequencyRangeChanged(EventArgs args)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave it null.
            var tFrequencySelectionChanged = FrequencySelectionChanged;

            if (tFrequencySelectionChanged != null)
            {
                tFrequencySelectionChanged(this, args);
            }
        }

        /// <summary>
        /// Helper function to handle the 'real' task of the state updates from _OnMouseMove_ by
        /// doing everything in e.g. MouseDragState.FrequencySelectDragLeft.
        /// </summary>
        private void HandleDragging(MouseEventArgs e)
        {
            switch (MouseDragState)
            {
                case MouseDragMode.TraceCursorDrag:
                    SetCursor(e.Y);
                    break;
                case MouseDragMode.Pan:
                    Pan(lastMousePoint.X - e.X, lastMousePoint.Y - e.Y);
                    break;
                case MouseDragMode.FrequencySelectDragCreate:
                    SetFrequencySelectionCoords(mouseDownPoint.X, e.X);
                    break;
                case MouseDragMode.FrequencySelectDragLeft:
                    // Dragging the left edge mirrors it about the fixed center. For example, with
                    // the center at x=100 and the mouse at x=90, the right edge becomes 110.
                    // Clamping to the center keeps the width non-negative, which FromCenterWidth
                    // requires.
                    var center = FromFrequency(FrequencySelection.Center);

                    var x1 = e.X;
                    if (x1 > center)
                    {
                        x1 = center;
                    }

                    var x2 = center + (center - x1);

                    FrequencySelection =
                        FrequencyRange.FromCenterWidth
                        (
                            FrequencySelection.Center,
                            ToFrequency(x2) - ToFrequency(x1)
                        );

                    break;
                case MouseDragMode.FrequencySelectDragCenter:
                    MoveFrequencySelectionTo(e.X);
                    break;
                case MouseDragMode.FrequencySelectDragRight:
                    // Same mirroring for the right edge. With the center at x=100 and the mouse at
                    // x=115, the left edge becomes 85. The clamp stops the width from going
                    // negative.
                    center = FromFrequency(FrequencySelection.Center);

                    x2 = e.X;
                    if (x2 < center)
                    {
                        x2 = center;
                    }

                    x1 = center - (x2 - center);

                    FrequencySelection =
                        FrequencyRange.FromCenterWidth
                        (
                            FrequencySelection.Center,
                            ToFrequency(x2) - ToFrequency(x1)
                        );

                    break;
            }
        }

        /// <summary>
        /// Updates the frequency selection coordinates based on x coordinats.
        /// Note that the displayed selection is inclusive of x1 and x2.
        /// </summary>
        /// <param name="x1">The start of the selection.</param>
        /// <param name="x2">The end of the selection.</param>
        private void SetFrequencySelectionCoords(int x1, int x2)
        {
            // par x1, x2 as first, last... but standarize as min/max
            var min = Math.Min(x1, x2);
            var max = Math.Max(x1, x2);

            // if we're never getting any bigger....
            if (min == max)
            {
                // ...make sure we're bigger!
                max++;
            }

            // Update frequency selection
            FrequencySelection =
                FrequencyRange.FromStartStop
                (
                    ToFrequency(min),
                    ToFrequency(max)
                );
        }

        private void MoveFrequencySelectionTo(int x)
        {
            FrequencySelection =
                FrequencyRange.FromCenterWidth
                (
                    ToFrequency(x),
                    FrequencySelection.Width
                );
        }

        /// <summary>
        /// Changes the effect of the cursor to reflect the current state of things.
        /// </summary>
        private void UpdateCursorEffect(MouseEventArgs e)
        {
            // Difference between create-new and extend selection
            // cursor is just a plus sign.
            if (MouseDragState == MouseDragMode.FrequencySelectDragCreate ||
                (EnableFrequencySelection && (ModifierKeys & Keys.Control) == Keys.Control))
            {
                Cursor = Cursors.Cross;
            }
            // The trace cursor is shown with up/down arrows.  This can be viewed as a
            // 'regular' mouse pointer, until you hit the trace cursor.
            else if (MouseDragState == MouseDragMode.TraceCursorDrag ||
                     Rectangle.Inflate(GetTraceCursorBounds(), 1, 1).Contains(e.X, e.Y))
            {
                Cursor = Cursors.SizeNS;
            }
            // When the mouse is over the center frequency line, the cursor should be a vertical
            // line with arrows on the left/right.
            else if (MouseDragState == MouseDragMode.FrequencySelectDragCenter ||
                    (EnableFrequencySelection &&
                     AboutEqual(FromFrequency(FrequencySelection.Center), e.X)))
            {
                Cursor = Cursors.SizeWE;
            }
            // When the mouse is over the left frequency line, the cursor should be a vertical
            // line with arrows on the left/right.
            else if (MouseDragState == MouseDragMode.FrequencySelectDragLeft ||
                    (EnableFrequencySelection &&
                     AboutEqual(FromFrequency(FrequencySelection.Start), e.X)))
            {
                Cursor = Cursors.SizeWE;
            }
            // When the mouse is over the right frequency line, the cursor should be a vertical
            // line with arrows on the left/right.
            else if (MouseDragState == MouseDragMode.FrequencySelectDragRight ||
                     (EnableFrequencySelection &&
                      AboutEqual(FromFrequency(FrequencySelection.Stop), e.X)))
            {
                Cursor = Cursors.SizeWE;
            }
            // When we're panning, then it'll be a 4-direction move cursor.
            else if (MouseDragState == MouseDragMode.Pan)
            {
                Cursor = Cursors.SizeAll;
            }
            // Any other time, it'll be just a regular cursor.
            else
            {
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Lines count as hit when the mouse is within one pixel on either side, giving a
        /// 3-pixel-wide grab zone.
        /// </summary>
        private bool AboutEqual(int x1, int x2)
        {
            return Math.Abs(x1 - x2) <= 1;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Various things to do on Mouse Up:

            // 1. If we only selected the trace cursor, we need to actually move it now.
            if (MouseDragState == MouseDragMode.TraceCursorSelect)
            {
                SetCursor(mouseDownPoint.Y);
            }
            // 2. If we were creating a frequency selection, we need to selected the final selected
            //    frequencies.
            else if (MouseDragState == MouseDragMode.FrequencySelectDragCreate)
            {
                // The final X is applied once more on release, so the selection matches where the
                // button came up even if the last move event was missed.
                SetFrequencySelectionCoords(e.X, mouseDownPoint.X);
            }

            // 3. Undo any drag capture
            MouseDragState = MouseDragMode.None;

            // 4. Pass the event down the line.
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Sets the cursor to the trace currently under (or slightly above) the specified y-coordinate.
        /// </summary>
        /// <param name="y">Y coordinate of the mouse.</param>
        private void SetCursor(int y)
        {
            // Without a waterfall there are no traces to put the cursor on.
            if (spectrogram == null)
            {
                return;
            }

            // This converts the window Y into a trace index: remove the control offset, then add
            // the view's top trace.
            int traceIndex = y - spectrogramBounds.Y + spectrogram.ViewBounds.Y;

            if (traceIndex < spectrogram.ViewBounds.Y)
            {
                // If the mouse is too high (which would create the cursor line outside of our view area)
                // push the cursor back to the first fully visible trace line.
                traceIndex = spectrogram.ViewBounds.Y;
            }
            else if (traceIndex >= Math.Min(spectrogram.ViewBounds.Bottom, waterfall.Traces))
            {
                // If the mouse is too low or the last trace is still visible but the last line is off,
                // we push the cursor back down such that it is within the view area.
                traceIndex = Math.Min(spectrogram.ViewBounds.Bottom, waterfall.Traces) - 1;
            }

            // Update and redraw
            SelectedTraceIndex = traceIndex;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Mouse wheels send delta control information, usually clicking by 120 at a time.
            // Not all mouse wheels are created equal, however, so we'll just infer the minimum
            // ping.
            var absDelta = Math.Abs(e.Delta);
            // A zero delta is ignored so the divisor below never becomes zero. The 10000 start
            // value is replaced by the first real delta.
            if (absDelta != 0 && absDelta < minMouseWheelObservedDelta)
            {
                minMouseWheelObservedDelta = absDelta;
            }

            // With a minimum delta (to determine clicking), we can resolve against a mouse wheel
            // that might have negative values, or the unforeseen case it might be positive.
            var ticks = (int)(Math.Round(e.Delta / (float)minMouseWheelObservedDelta));

            // Resolve the new locations of the trace cursor
            var newTraceLoc = selectedTraceIndex - ticks;

            // If we're still within bounds of the trace data, allow this to be selected.
            if (spectrogram != null && newTraceLoc >= 0 && newTraceLoc < spectrogram.Height)
            {
                SelectedTraceIndex = newTraceLoc;
            }
        }

        private void OnSpectrogramViewUpdated(object sender, ViewRegionUpdatedEventArgs args)
        {
            // If we need to make this method invoking...
            if (InvokeRequired)
            {
                // ...let's do that.
                Invoke
                (
                    new ViewRegionUpdatedEventHandler(OnSpectrogramViewUpdated),
                    new[]
                    {
                        sender,
                        args
                    }
                );

                return;
            }

            // The region is in spectrogram coordinates and is shifted by the drawing area's origin
            // to get window coordinates.
            var drawRegion = args.Region;
            drawRegion.Offset(spectrogramBounds.Location);
            Invalidate(drawRegion);

            Update();
        }

        private void OnViewChanged(EventArgs eventArgs)
        {
            var tViewChanged = ViewChanged;

            if (tViewChanged != null)
            {
                tViewChanged(this, eventArgs);
            }
        }

        private void OnSelectedTraceChanged(EventArgs eventArgs)
        {
            var tSelectedTraceChanged = SelectedTraceChanged;

            if (tSelectedTraceChanged != null)
            {
                tSelectedTraceChanged(this, eventArgs);
            }
        }

        /// <summary>
        /// Gets the bounds of the trace cursor, if it is visible in the current waterfall view.
        /// </summary>
        private Rectangle GetTraceCursorBounds()
        {
            if (waterfall == null ||
                SelectedTraceIndex == -1 ||
                SelectedTraceIndex < spectrogram.ViewBounds.Y ||
                SelectedTraceIndex >= spectrogram.ViewBounds.Bottom)
            {
                return Rectangle.Empty;
            }

            // The hit area starts at the cursor's trace row and is 3 pixels tall.
            // UpdateCursorEffect inflates it by one more pixel for the resize pointer.
            return
                new Rectangle
                (
                    spectrogramBounds.X,
                    SelectedTraceIndex - spectrogram.ViewBounds.Y + spectrogramBounds.Top,
                    spectrogramBounds.Width,
                    3
                );
        }

        /// <summary>
        /// Without a spectrogram, both conversions return 0 instead of throwing, so mouse handling
        /// before a waterfall is set stays harmless.
        /// </summary>
        private double ToFrequency(int x)
        {
            if (spectrogram == null)
            {
                return 0;
            }

            return spectrogram.ViewToFrequency(x - spectrogramBounds.X);
        }

        private int FromFrequency(double f)
        {
            if (spectrogram == null)
            {
                return 0;
            }

            return spectrogram.ViewFromFrequency(f) + spectrogramBounds.X;
        }

        /// <summary>
        /// Pans the external viewing area by the specified number of pixels (relative to spectrogram locations)
        /// </summary>
        /// <param name="x">Pixels to pan in the x-direction.</param>
        /// <param name="y">Pixels to pan in the y-direction.</param>
        public void Pan(int x, int y)
        {
            // Get old view, which will be the basis for our new location.
            var newView = spectrogram.ViewBounds;
            newView.Offset(x, y);

            // Check view settings (width, bounds)

            // If the width is too large, or x is too small, reset x
            if (newView.X < 0 || newView.Width > spectrogram.Width)
            {
                newView.X = 0;
            }
            // if we're too far to the right...
            else if (newView.Right > spectrogram.Width)
            {
                // ...push us back onto the image.
                newView.X = spectrogram.Width - newView.Width;
            }

            // Now, do the same for y-coordinates.
            if (newView.Y < 0 || newView.Height > spectrogram.Height)
            {
                newView.Y = 0;
            }
            else if (newView.Bottom > spectrogram.Height)
            {
                newView.Y = spectrogram.Height - newView.Height;
            }

            // Update stored Start/StopFrequency for the Pan operation.
            startFrequency = newView.X * spectrogram.Resolution + spectrogram.StartFrequency;
            stopFrequency = newView.Right * spectrogram.Resolution + spectrogram.StartFrequency;
            startTrace = newView.Top;

            // Update our bounds in the spectrogram, and tell them to redraw.
            spectrogram.ChangeView(newView);

            // Notify any observers that we've changed.
            OnViewChanged(EventArgs.Empty);
            Refresh();
        }

        /// <summary>
        /// Redraw the spectrum to within the newly specified frequency bounds.
        /// </summary>
        /// <param name="start">New start frequency.</param>
        /// <param name="stop">New stop frequency.</param>
        public void SetFrequency(double start, double stop)
        {
            startFrequency = start;
            stopFrequency = stop;
            SetView();
        }

        /// <summary>
        /// Adjusts the internal view coordinates to what the user is supposed to be seeing.
        /// </summary>
        private void SetView()
        {
            // With no spectrogram, or a control too small to hold one (bounds set to Empty in
            // OnResize), there is nothing to lay out and no event is raised.
            if (spectrogram == null || SpectrogramBounds == Rectangle.Empty)
            {
                return;
            }

            // First, set the resolution.
            var numPoints = (stopFrequency - startFrequency) / spectrogram.Resolution;
            // The resolution is only recomputed when the requested span differs from the pixel
            // width by at least one point. For example, 0 to 1000 Hz in a 500 pixel wide area
            // gives a resolution of 2 Hz per pixel; if it is already 2, no change is pushed to the
            // spectrogram.
            if (Math.Abs(numPoints - spectrogramBounds.Width) >= 1.0)
            {
                spectrogram.Resolution = (stopFrequency - startFrequency) / spectrogramBounds.Width;
            }

            // Then, reset the view.  Note we use floor on the start frequency so that we can see the
            // whole frequency range (as opposed as truncating off the entire range by not redrawing
            // to +1).
            spectrogram.ChangeView
            (
                (int)Math.Floor((startFrequency - spectrogram.StartFrequency) / spectrogram.Resolution),
                startTrace,
                spectrogramBounds.Width,
                spectrogramBounds.Height
            );

            // Notify any observers that we've changed.
            OnViewChanged(EventArgs.Empty);
            Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return early, so the pens, the brush and the spectrogram are
            // released only once.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                frequencySelectionHighlightBrush.Dispose();
                frequencySelectionBorderPen.Dispose();
                frequencySelectionCenterPen.Dispose();

                borderPen.Dispose();

                if (spectrogram != null)
                {
                    spectrogram.Dispose();
                    spectrogram = null;
                }
            }

            disposed = true;
            base.Dispose(disposing);
        }
    }
}
