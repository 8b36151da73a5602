/*
 * Shows spectrum traces on a DirectX graph surface hosted in WPF and keeps that surface in step
 * with the TraceGraphViewModel held in DataContext, which Unity can inject. The view model's
 * traces go to a GraphTraceManager that builds the plots, and its selected trace feeds the cursor.
 * Its span and cursor frequency are in Hz and are converted to and from graph units through
 * GraphResolution. Span changes flow both ways, and a shared syncingSpan flag stops each copy from
 * being echoed back. Mouse and keyboard handlers place the cursor and pan or zoom the X axis, and
 * DrawToBitmap combines the span indicator and a captured frame into a WPF bitmap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ActiproSoftware.Windows.Themes;
using Microsoft.Practices.Prism.ViewModel;
using Unity;
using VALRADOR.Windows.DirectX;
using VALRADOR.Windows.DirectX.Graph;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;
using Span = VALRADOR.Windows.DirectX.Graph.Span;
using SpanEventArgs = VALRADOR.Windows.DirectX.Graph.SpanEventArgs;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    /// <summary>
    /// Interaction logic for TraceGraphView.xaml
    /// </summary>
    public partial class TraceGraphView : UserControl, IDisposable, Infrastructure.Interfaces.ITraceGraphView
    {
        /// <summary>
        /// Picks the palette that ColorScheme applies; any value other than White is handled as
        /// Black.
        /// </summary>
        public enum ColorMode { Black = 0, White }

        // Resolution of the values the graph will be displaying.
        public const float GraphResolution = 25000000f / 2048;

        #region Private Fields

        /// <summary>
        /// Resolved from the control's resources in the constructor and bound to the surface there,
        /// so OnPropertyChanged can hand it the view model's traces.
        /// </summary>
        private GraphTraceManager graphManager;

        /// <summary>
        /// Client position of the last left press on the surface, or Point.Empty when no press is
        /// pending; a press exactly at (0,0) therefore counts as none.
        /// </summary>
        protected Point mouseDownPoint;
        private ColorMode colorScheme;
        /// <summary>
        /// Backing field of SelectedTrace; only the setter should change it, so that the
        /// TraceChanged subscription moves with it.
        /// </summary>
        private Infrastructure.Interfaces.ITraceViewModel selectedTrace = null;
        /// <summary>
        /// Lets Dispose run its teardown once; later calls return without touching the controls it
        /// already cleared.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Backing field of GraphSpan, which the span handlers read directly to convert between Hz
        /// and graph units.
        /// </summary>
        private Infrastructure.GraphSpan graphSpan;
        /// <summary>
        /// Set while one span is copied to the other, so the copy does not come back.
        /// </summary>
        private bool syncingSpan = false;

        #endregion // Private Fields

        #region Unity Dependency

        /// <summary>
        /// Unity sets this property after construction. Assigning it replaces the DataContext, and
        /// OnPropertyChanged turns that into the trace, span and cursor wiring.
        /// </summary>
        [Dependency]
        public TraceGraphViewModel ViewModel
        {
            get 
            {
                return DataContext as TraceGraphViewModel;
            }
            set
            {
                DataContext = value;
            }
        }

        /// <summary>
        /// Both zoom switches follow the view model's UserZoomable and pass straight through to the
        /// surface, so a read returns the surface's current setting.
        /// </summary>
        public bool AllowDragZoom
        {
            get
            {
                return dxSurface.DragZoomEnabled;
            }
            set
            {
                dxSurface.DragZoomEnabled = value;
            }
        }

        public bool AllowWheelZoom
        {
            get
            {
                return dxSurface.WheelZoomEnabled;
            }
            set
            {
                dxSurface.WheelZoomEnabled = value;
            }
        }
        #endregion // Unity Dependency

        #region Public Properties

        /// <summary>
        /// Changing the trace moves the TraceChanged subscription from the old trace to the new one
        /// and rebinds the cursor to the new trace's plots; assigning the same trace again does
        /// nothing.
        /// </summary>
        private Infrastructure.Interfaces.ITraceViewModel SelectedTrace
        {
            get { return selectedTrace; }
            set
            {
                if (selectedTrace != value)
                {
                    if (selectedTrace != null)
                    {
                        selectedTrace.TraceChanged -= OnSelectedTraceDataChanged;
                    }

                    selectedTrace = value;
                    
                    if (selectedTrace != null)
                    {
                        selectedTrace.TraceChanged += OnSelectedTraceDataChanged;
                    }

                    UpdateCursorFunction();
                }
            }
        }

        /// <summary>
        /// The view model's span in Hz, which its zoom, fit and step commands change. It is kept
        /// equal to the graph's XSpan, which is in graph units.
        /// </summary>
        private Infrastructure.GraphSpan GraphSpan
        {
            get { return graphSpan; }
            set
            {
                // Assigning the same span again does nothing, so the handlers are never subscribed
                // twice.
                if (graphSpan != value)
                {
                    if (graphSpan != null)
                    {
                        graphSpan.SpanChanged -= OnGraphSpanChanged;
                        graphSpan.LimitsChanged -= OnGraphSpanChanged;
                    }

                    graphSpan = value;

                    if (graphSpan != null)
                    {
                        graphSpan.SpanChanged += OnGraphSpanChanged;
                        // SetLimits may move the span and raises only LimitsChanged.
                        graphSpan.LimitsChanged += OnGraphSpanChanged;
                        // Puts the new span on the graph at once instead of waiting for its next
                        // change event.
                        OnGraphSpanChanged(graphSpan, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Setting a mode looks up theme brushes for the span indicator with FindResource, which
        /// throws if a key is missing. It then sets the surface and cursor colors and renders at
        /// once so the new palette shows.
        /// </summary>
        public ColorMode ColorScheme
        {
            get
            {
                return colorScheme;
            }
            set
            {
                colorScheme = value;

                switch (colorScheme)
                {
                    default:
                    case ColorMode.Black:
                        SolidColorBrush foreground = (SolidColorBrush)FindResource("DarkThemeForegroundBrush");
                        SolidColorBrush background = (SolidColorBrush)FindResource("DarkThemeBackgroundBrush");

                        spanIndicator.Background = background;
                        spanIndicator.Foreground = foreground;

                        dxSurface.BackColor = Color.FromArgb(unchecked((int)0xFF000000));
                        dxSurface.ForeColor = Color.FromArgb(unchecked((int)0xFFFFFFFF));
                        dxSurface.GridColor = Color.FromArgb(unchecked((int)0xFF808080));
                        dxSurface.BorderColor = Color.FromArgb(unchecked((int)0xFFFFFFFF));
                        dxSurface.GridCenterColor = Color.FromArgb(unchecked((int)0xFFE0E0E0));

                        // The arrow format is read, changed and assigned back, so the cursor gets
                        // the new color through its setter.
                        ArrowFormat arrow = cursor.ArrowFormat;                  
                        arrow.Color = Color.FromArgb(unchecked((int)0xFFFFFFFF));
                        cursor.ArrowFormat = arrow;
                        cursor.Color = Color.FromArgb(unchecked((int)0xFFFFFFFF));
                        break;
                    case ColorMode.White:
                        SolidColorBrush lightForeground = (SolidColorBrush)FindResource("LightThemeForegroundBrush");
                        SolidColorBrush lightBackground = (SolidColorBrush)FindResource("LightThemeBackgroundBrush");

                        spanIndicator.Background = lightBackground;
                        spanIndicator.Foreground = lightForeground;

                        dxSurface.BackColor = Color.FromArgb(unchecked((int)0xFFFFFFFF));
                        dxSurface.ForeColor = Color.FromArgb(unchecked((int)0xFF000000));
                        dxSurface.GridColor = Color.FromArgb(unchecked((int)0xFF808080));
                        dxSurface.BorderColor = Color.FromArgb(unchecked((int)0xFF000000));
                        dxSurface.GridCenterColor = Color.FromArgb(unchecked((int)0xFF404040));

                        ArrowFormat lightArrow = cursor.ArrowFormat;
                        lightArrow.Color = Color.FromArgb(unchecked((int)0xFF000000));
                        cursor.ArrowFormat = lightArrow;
                        cursor.Color = Color.FromArgb(unchecked((int)0xFF000000));
                        break;
                }

                dxSurface.DoRender();
            }
        }

        #endregion // Public Properties

        #region Protected Members

        /// <summary>
        /// Runs for every dependency property change; only DataContext changes are acted on, and
        /// the base call at the end still happens for all of them.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // If the DataContext has changed, we need to observe
            // the new ViewModel for property changed events.
            if (e.Property == DataContextProperty)
            {
                TraceGraphViewModel oldVM = e.OldValue as TraceGraphViewModel;
                TraceGraphViewModel newVM = e.NewValue as TraceGraphViewModel;

                // If we have an old view model, stop observing it
                if (oldVM != null)
                {
                    oldVM.PropertyChanged -= OnViewModelPropertyChanged;
                }

                // The plots follow the new view model's traces, and its span drives the graph.
                graphManager.Traces = newVM != null ? newVM.Traces : null;
                GraphSpan = newVM != null ? newVM.GraphSpan : null;

                if (newVM != null)
                {
                    newVM.PropertyChanged += OnViewModelPropertyChanged;
                    // Force "sync" of the selected trace and then cursor settings
                    SelectedTrace = newVM.SelectedTrace;
                    // UpdateCursor reads ViewModel, which already returns newVM because
                    // DataContext holds it when this runs.
                    UpdateCursor();
                    AllowDragZoom = ViewModel.UserZoomable;
                    AllowWheelZoom = ViewModel.UserZoomable;
                
                }
            }

            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Routes view model notifications by property name and ignores names not listed; each
        /// branch reads the value again from ViewModel rather than from the sender.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Track cursor changes by updating the graph
            if (e.PropertyName == "CursorFrequency")
            {
                UpdateCursor();
            }
            else if (e.PropertyName == "SelectedTrace")
            {
                SelectedTrace = ViewModel.SelectedTrace;
            }
            else if (e.PropertyName == "UserZoomable")
            {
                AllowDragZoom = ViewModel.UserZoomable;
                AllowWheelZoom = ViewModel.UserZoomable;
            }
            else if (e.PropertyName == "Traces")
            {
                // A new trace collection goes straight to the manager, which builds and owns the
                // plots.
                graphManager.Traces = ViewModel.Traces;
            }
            else if (e.PropertyName == "GraphSpan")
            {
                GraphSpan = ViewModel.GraphSpan;
            }
        }
        #endregion // Protected Members
#region Native Methods
        /// <summary>
        /// Frees the GDI bitmap handle that Bitmap.GetHbitmap creates in DrawToBitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
#endregion

        #region Constructors
        public TraceGraphView()
        {
            InitializeComponent();

            // Full X range in graph units: 1968128 × GraphResolution is 24,025,000,000 Hz. SetSpan
            // takes a center and a width, so a center of half of max and a width of max show 0 to
            // 24.025 GHz.
            float max = 1968128f;

            dxSurface.XSpan.SetSpan(max / 2, max);
            dxSurface.XSpan.SetLimits(0, max, 40, Double.PositiveInfinity);
            dxSurface.TopHorizontalAxisFormat = new FormatAxisDel(XAxisFormatter);

            // A center of −60 and a width of 100 give an initial Y view from −110 to −10 dBm.
            dxSurface.YSpan.SetSpan(-60, 100);
            dxSurface.YSpan.SetLimits(-150, 255, Double.NegativeInfinity, Double.PositiveInfinity);
            dxSurface.RightVerticalAxisFormat = new FormatAxisDel(YAxisFormatter);
            dxSurface.LeftVerticalAxisFormat = new FormatAxisDel(YAxisFormatter);

            mouseDownPoint = Point.Empty;
            dxSurface.MouseDown += dxSurface_MouseDown_CursorPlacement;
            dxSurface.MouseUp += dxSurface_MouseUp_CursorPlacement;
            dxSurface.MouseMove += dxSurface_MouseMove;

            dxSurface.XSpan.SpanChanged += new SpanChangeEventHandler(XSpan_SpanChanged);
            dxSurface.KeyDown += dxSurface_KeyDown;
            dxSurface.Disposed += new EventHandler(dxSurface_Disposed);

            // Caps the level at 2: with 4 available levels this gives 2, and with 1 it gives 0.
            dxSurface.AntiAliasingLevel = Math.Min(2, dxSurface.AvailableAntiAliasingLevels - 1);

            // The manager draws its plots onto this surface, so Graph is set here before any
            // traces are assigned.
            graphManager = (GraphTraceManager)FindResource("traceManager");
            graphManager.Graph = dxSurface;
        }

        /// <summary>
        /// The finalizer passes false, so only the disposed flag is set and no controls are touched
        /// from the finalizer thread.
        /// </summary>
        ~TraceGraphView()
        {
            Dispose(false);
        }
        #endregion // Constructors
        #region Events


        #region Mouse Control
        protected virtual void dxSurface_MouseDown_CursorPlacement(object sender, 
            System.Windows.Forms.MouseEventArgs e)
        {
            // MouseUp fires for middle and right hand button clicks. Forms internally has
            // a check to make sure the event isn't taking place because the user clicked
            // one of those buttons, so we had to make the check a little more specific.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Only left presses arm cursor placement; other buttons leave any pending point as
                // it is.
                mouseDownPoint = new Point(e.X, e.Y);
            }
        }

        protected virtual void dxSurface_MouseUp_CursorPlacement(object sender,
            System.Windows.Forms.MouseEventArgs e)
        {
            // Assume mouseDown until:
            // 1. MouseUp check
            // 2. other mouseDown event occurs

            if (mouseDownPoint != Point.Empty)
            {
                // MouseUp has to be collocated to MouseDown
                Point mouseUpPoint = new Point(e.X, e.Y);
                // Straight-line pixel distance between press and release. A press at (100,50)
                // released at (106,58) is exactly 10 apart, so it is not taken as a click.
                float distance =
                (float)Math.Sqrt((Math.Pow(mouseUpPoint.X - mouseDownPoint.X, 2)) +
                                  (Math.Pow(mouseUpPoint.Y - mouseDownPoint.Y, 2)));

                // Determine that the point is the same *ish*.
                if (distance < 10.0f)
                {
                    Rectangle rectGraphBounds = dxSurface.GraphBounds;
                    // Only the press position is tested against the plot area, and the cursor
                    // takes the press X, not the release X.
                    if (rectGraphBounds.Contains(mouseDownPoint))
                    {
                        // Move from graph control coordinates to DirectX graph coordinates
                        mouseDownPoint.X -= dxSurface.GraphBounds.X;
                        mouseDownPoint.Y -= dxSurface.GraphBounds.Y;
                        // Converts the press X, now relative to the plot area, into axis units for
                        // the cursor.
                        cursor.X = dxSurface.ConvertToXAxisFromGraphBounds(mouseDownPoint.X);
                    }
                }

                // The press is used up, so a later right or middle release cannot place the cursor.
                mouseDownPoint = Point.Empty;
            }
        }

        /// <summary>
        /// Updates the span indicator's mouse readout in Hz while the pointer is over the plot
        /// area; outside it, the last value stays.
        /// </summary>
        protected virtual void dxSurface_MouseMove(object sender,
                System.Windows.Forms.MouseEventArgs e)
        {        
            if (dxSurface.GraphBounds.Contains(e.X, e.Y))
            {
                // Move from graph control coordinates to DirectX graph coordinates
                spanIndicator.MousePos = dxSurface.ConvertToXAxisFromControlBounds(e.X) * GraphResolution;
            }
        }
        #endregion // Mouse Control

        #region Graph Control

        /// <summary>
        /// Runs for every XSpan change, including those made by OnGraphSpanChanged, so the
        /// indicator's width readout in Hz is refreshed before the sync guard is checked.
        /// </summary>
        protected virtual void XSpan_SpanChanged(Span sender, SpanEventArgs args)
        {
            spanIndicator.Span = dxSurface.XSpan.Width * GraphResolution;

            // Zoom and pan on the graph itself are read back into the view model's span, whose
            // limits may pull the graph back.
            if (!syncingSpan && graphSpan != null)
            {
                syncingSpan = true;
                try
                {
                    // Writes the graph's span to the view model in Hz and then reads it back, so
                    // any clamping by the view model's limits reaches the graph too. The flag
                    // stops both the resulting GraphSpan events and this second SetSpan from
                    // starting another round.
                    graphSpan.SetCenterWidth(dxSurface.XSpan.Center * GraphResolution, dxSurface.XSpan.Width * GraphResolution);
                    dxSurface.XSpan.SetSpan(graphSpan.Center / GraphResolution, graphSpan.Width / GraphResolution);
                }
                finally
                {
                    syncingSpan = false;
                }
            }
        }

        /// <summary>
        /// Applies the view model's span, in Hz, to the graph's XSpan, in graph units.
        /// </summary>
        private void OnGraphSpanChanged(object sender, EventArgs args)
        {
            // Skips changes caused by XSpan_SpanChanged's own write; otherwise the flag stops the
            // XSpan event raised here from being written back to the view model.
            if (!syncingSpan)
            {
                syncingSpan = true;
                try
                {
                    // Hz to graph units: a center of 12,012,500,000 Hz becomes 984064.
                    dxSurface.XSpan.SetSpan(graphSpan.Center / GraphResolution, graphSpan.Width / GraphResolution);
                }
                finally
                {
                    syncingSpan = false;
                }
            }
        }

        /// <summary>
        /// Keyboard pan and zoom act directly on the graph's XSpan; each change then reaches the
        /// view model through XSpan_SpanChanged.
        /// </summary>
        private void dxSurface_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.PageUp:
                    if (e.Shift)
                    {
                        // Shift+PageUp sets the center to Min plus half the width, which puts the
                        // view's left edge at XSpan.Min; without Shift the view moves left by half
                        // its width.
                        dxSurface.XSpan.Center = dxSurface.XSpan.Min + dxSurface.XSpan.Width / 2;
                    }
                    else
                    {
                        dxSurface.XSpan.Center -= dxSurface.XSpan.Width / 2;
                    }
                    break;
                case System.Windows.Forms.Keys.PageDown:
                    if (e.Shift)
                    {
                        // Mirrors PageUp: Shift puts the right edge at XSpan.Max, and plain
                        // PageDown moves right by half the width.
                        dxSurface.XSpan.Center = dxSurface.XSpan.Max - dxSurface.XSpan.Width / 2;
                    }
                    else
                    {
                        dxSurface.XSpan.Center += dxSurface.XSpan.Width / 2;
                    }
                    break;
                case System.Windows.Forms.Keys.Add:
                case System.Windows.Forms.Keys.Oemplus:
                    if (e.Shift)
                    {
                        // Width is set before Center so that centering on the cursor uses the new
                        // width. Plain + halves the width, for example from 1000 units to 500
                        // around cursor.X.
                        dxSurface.XSpan.Width = dxSurface.XSpan.MinWidth;
                        dxSurface.XSpan.Center = cursor.X;
                    }
                    else
                    {
                        dxSurface.XSpan.Width /= 2;
                        dxSurface.XSpan.Center = cursor.X;
                    }
                    break;
                case System.Windows.Forms.Keys.Subtract:
                case System.Windows.Forms.Keys.OemMinus:
                    if (e.Shift)
                    {
                        Span xSpan = dxSurface.XSpan;
                        // Shift+minus sets the center and width from Min and Max in one SetSpan
                        // call; plain minus doubles the width around the cursor.
                        xSpan.SetSpan((xSpan.Min + xSpan.Max) / 2, xSpan.Max - xSpan.Min);
                    }
                    else
                    {
                        dxSurface.XSpan.Width *= 2;
                        dxSurface.XSpan.Center = cursor.X;
                    }
                    break;
                case System.Windows.Forms.Keys.C:
                    if (e.Control)
                    {
                        // Ctrl+C raises the routed Copy command with this view as its target.
                        ApplicationCommands.Copy.Execute(null, this);
                    }
                    break;
            }
        }

        /// <summary>
        /// Once the surface is gone, unhooks the handlers added in the constructor and disposes the
        /// cursor, so no events arrive from a disposed surface.
        /// </summary>
        private void dxSurface_Disposed(object sender, System.EventArgs e)
        {
            dxSurface.Disposed -= new System.EventHandler(dxSurface_Disposed);
            dxSurface.MouseDown -= dxSurface_MouseDown_CursorPlacement;
            dxSurface.MouseUp -= dxSurface_MouseUp_CursorPlacement;
            dxSurface.MouseMove -= dxSurface_MouseMove;
            dxSurface.XSpan.SpanChanged -= new SpanChangeEventHandler(XSpan_SpanChanged);
            dxSurface.KeyDown -= dxSurface_KeyDown;

            if (cursor != null)
            {
                cursor.Dispose();
            }
        }

        /// <summary>
        /// Converts the cursor's X to Hz and writes it to the view model only when it differs. The
        /// CursorFrequency notification that comes back then finds cursor.X already equal in
        /// UpdateCursor and stops there.
        /// </summary>
        private void cursor_XChanged(object sender, EventArgs e)
        {
            double cursorFreq = cursor.X * GraphResolution;
            if (ViewModel.CursorFrequency != cursorFreq)
            {
                ViewModel.CursorFrequency = cursorFreq; 
            }
            spanIndicator.CursorPos = cursor.X * GraphResolution;
        }
        #endregion // Graph Control
        #endregion

        // Handles formatting the axis labels
        private String XAxisFormatter(double value)
        {
            // Wrap the value to format
            value *= GraphResolution;
            // The thresholds are strict, so exactly 1 GHz shows as "1000.000000 MHz". One unit
            // reads "12.207 kHz".
            if (value > 1e9)    // GHz
            {
                // GHz labels keep nine decimals; the initial center of 984064 units shows as
                // "12.012500000 GHz".
                double displayed = value / 1e9;
                return displayed.ToString("0.000000000") + " GHz";
            }
            else if (value > 1e6) // MHz
            {
                double displayed = value / 1e6;
                return displayed.ToString("0.000000") + " MHz";
            }
            else if (value > 1000)  // KHz
            {
                double displayed = value / 1000;
                return displayed.ToString("0.000") + " kHz";
            }
            else                    // Hz
            {
                return value.ToString("0") + " Hz";
            }
        }

        private String YAxisFormatter(double value)
        {
            // Y values are already in dBm and are shown rounded to whole numbers, for example
            // −62.4 as "-62 dBm".
            return value.ToString("0") + " dBm";
        }

        private void UpdateCursor()
        {
            // Hz to graph units: 1,000,000,000 Hz becomes 81920. The comparison avoids assigning
            // cursor.X when it already matches.
            double cursorX = ViewModel.CursorFrequency / GraphResolution;

            if (cursor.X != cursorX)
            {
                cursor.X = cursorX;
            }
        }

        /// <summary>
        /// When the selected trace's data changes, rebuilds its plots and then rebinds the cursor,
        /// so the cursor reads from the new plots.
        /// </summary>
        private void OnSelectedTraceDataChanged(object trace, EventArgs args)
        {

            // This OnSelectedTraceDataChanged handler is tied to TraceChanged and our
            // graphManager which we assume already has a plot reference to the selected trace
            graphManager.CreatePlotsForTrace(SelectedTrace);

            UpdateCursorFunction();
        }

        private void UpdateCursorFunction()
        {
            if (selectedTrace!=null)
            {
                // If the manager has no plots for the trace yet, they are built here, so a
                // selected trace always gives the cursor a function list.
                List<TracePlot> functions = graphManager.GetPlots(SelectedTrace);
                if (functions == null || functions.Count == 0)
                {
                    graphManager.CreatePlotsForTrace(SelectedTrace);
                    functions = graphManager.GetPlots(SelectedTrace);
                }

                // The cursor reads from all of the trace's plots through a single MultiFunction.
                cursor.SelectedFunction = new MultiFunction(functions);
            }
            else
            {
                cursor.SelectedFunction = null;
            }

            // dxSurface is null after Dispose, so rendering is skipped then.
            if (dxSurface != null)
            {
                dxSurface.DoRender();
            }

        }

        private void dxSurface_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Gives keyboard focus to the surface's host so the key handler gets key presses; a
            // right press also opens the context menu when one is set.
            FocusManager.SetFocusedElement(this, wfhostGraph);

            if(e.Button == System.Windows.Forms.MouseButtons.Right &&
                ContextMenu!=null)
            {
                ContextMenu.IsOpen = true;
            }
        }

        #region ITraceGraphView
        /// <summary>
        /// Draws the span indicator at the top-left and a captured frame of the surface at the
        /// host's offset within graphLayout into one visual. It then renders that visual into
        /// outputBitmap, shifted by point.
        /// </summary>
        public void DrawToBitmap(RenderTargetBitmap outputBitmap, System.Windows.Point point)
        {
            DrawingVisual drawingVisual = new DrawingVisual();
            double width = graphLayout.ActualWidth;
            double height = graphLayout.ActualHeight;

            // Position of the surface host inside graphLayout, where the captured frame is drawn.
            System.Windows.Point location = wfhostGraph.TranslatePoint(new System.Windows.Point(0, 0), graphLayout);

            IntPtr hBitmap;
            using (CapturedFrame frame = dxSurface.CaptureFrame())
            {
                using (Stream stream = frame.GetStream())
                {
                    // GDI+ reads the image from its stream, so the stream stays open until the
                    // GDI bitmap has been made; the GDI+ bitmap is released right after.
                    using (Bitmap bitmap = (Bitmap)System.Drawing.Image.FromStream(stream))
                    {
                        hBitmap = bitmap.GetHbitmap();
                    }
                }
            }
            // Copies the GDI bitmap into a WPF BitmapSource, after which the handle can be
            // deleted.
            BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

            DeleteObject(hBitmap);

            using (DrawingContext context = drawingVisual.RenderOpen())
            {
                // The span indicator is painted through a VisualBrush at its current actual size.
                VisualBrush textureBrush = new VisualBrush(spanIndicator);

                context.DrawRectangle(textureBrush, null, new Rect(new System.Windows.Point(), new System.Windows.Size(spanIndicator.ActualWidth, spanIndicator.ActualHeight)));

                context.DrawImage(source, new Rect(location,
                    new System.Windows.Size(wfhostGraph.ActualWidth, wfhostGraph.ActualHeight)));
            }

            // Shifts the whole picture by point so it can be placed anywhere in outputBitmap.
            drawingVisual.Transform = new TranslateTransform(point.X, point.Y);
            outputBitmap.Render(drawingVisual);

        }
        #endregion // ITraceGraphView

        #region Adaptive Design
        // Monitor how big the graph surface is.  Change grid line horizontal count based on a few rules.
        private void dxSurface_Resize(object sender, EventArgs e)
        {
            // The surface height in pixels sets the number of horizontal grid lines: 300 gives 10,
            // 200 gives 5, 120 gives 4, and below 100 there are none.
            if (dxSurface.Height >= 250)
            {
                dxSurface.GridLinesHorizontal = 10;
            }
            else if (dxSurface.Height >= 150)
            {
                dxSurface.GridLinesHorizontal = 5;
            }
            else if (dxSurface.Height >= 100)
            {
                dxSurface.GridLinesHorizontal = 4;
            }
            else
            {
                dxSurface.GridLinesHorizontal = 0;
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            // Tears down the hosted surface on the calling thread.
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The host is removed from the layout and emptied before it is disposed, then
                    // the surface is disposed. Both fields are null afterwards, and
                    // UpdateCursorFunction checks dxSurface for this.
                    graphLayout.Children.Remove(wfhostGraph);
                    wfhostGraph.Child = null;
                    wfhostGraph.Dispose();
                    wfhostGraph = null;

                    dxSurface.Dispose();
                    dxSurface = null;                  
                }

                disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Activate the main window.  This is used by main window selection, which
        /// is generally triggered by some other window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dxSurface_GotFocus(object sender, EventArgs e)
        {
            // enable main window selection
            Window mainWindow = Window.GetWindow(wfhostGraph);

            // Activates the containing window only when it is not already active, so focusing the
            // graph brings its window forward.
            if (mainWindow != null && !mainWindow.IsActive)
            {
                mainWindow.Activate();
            }
        }
    }
}
