/*
 * A WPF user control that hosts a DirectX graph surface, plots the RSSI trace of an RssiViewModel
 * against time, and keeps a cursor in step with the view model's TimePosition in both directions.
 * When the DataContext changes, the handler subscription moves to the new view model. An RssiTrace
 * change rebuilds the TimeAxisConverter, the X axis limits and the plot. A TimePosition change
 * moves the cursor. A left click on the graph, or a cursor move, writes the matching time back to
 * the view model. Dispose detaches the view model and disposes the graph host.
 */
using System;
using System.Diagnostics;
using VALRADOR.Windows.DirectX.Graph;
using System.Drawing;
using System.Windows.Forms;
using MitaLor.SpectrumPC.Waterfall.ViewModels;
using MitaLor.SpectrumPC.Waterfall.Models;
using MitaLor.SpectrumPC.Waterfall.Controls;
using System.ComponentModel;


namespace MitaLor.SpectrumPC.Waterfall.Views
{
    /// <summary>
    /// Interaction logic for RssiView.xaml
    /// </summary>
    public partial class RssiView : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>
        /// Maps between DateTime and X axis values. It is null until a trace is loaded, and while
        /// it is null the axis labels stay blank and no cursor/time syncing happens.
        /// </summary>
        private TimeAxisConverter axisConverter;
        private RssiPlot plot = new RssiPlot();
        /// <summary>
        /// Position of a pending left-button press; Point.Empty means no press is pending, so a
        /// press exactly at (0,0) is treated as none.
        /// </summary>
        private Point mouseDownPoint;
        
        public RssiView()
        {
            InitializeComponent();

            dxSurface.AddPlot(plot);

            dxSurface.YSpan.SetSpan(-60, 100);
            
            // Top axis labels show the axis value as a date and time in the general "G" format.
            dxSurface.TopHorizontalAxisFormat = (d) =>
            {
                if (axisConverter == null)
                {
                    return string.Empty;
                }

                return axisConverter.GetDateTime(d).ToString("G");
            };

            // Signal levels are shown with one decimal, e.g. -72.46 becomes "-72.5 dBm"; labels
            // stay blank until a trace exists.
            dxSurface.LeftVerticalAxisFormat = (d) =>
            {
                return axisConverter != null ? d.ToString("0.0 dBm") : string.Empty;
            };

            // The press and release handlers together turn a short click into a cursor placement.
            dxSurface.MouseDown += new MouseEventHandler(dxSurface_MouseDown_CursorPlacement);
            dxSurface.MouseUp += new MouseEventHandler(dxSurface_MouseUp_CursorPlacement);

            cursor.SelectedFunction = plot;

            // Any cursor move is converted back to a time and pushed to the view model.
            cursor.XChanged += (o, e) => 
            {
                if (ViewModel != null && axisConverter != null)
                {
                    ViewModel.TimePosition = axisConverter.GetDateTime(cursor.X);
                }
            };
        }

        /// <summary>
        /// Dispose(false) does no work, because all cleanup runs only when disposing is true.
        /// </summary>
        ~RssiView()
        {
            Dispose(false);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The view model may live on; its changes must no longer reach this view.
                if (ViewModel != null)
                {
                    ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                }
                // The graph host is disposed and then the field is set to null.
                wfhostGraph.Dispose();
                wfhostGraph = null;
            }
        }

        public void Dispose()
        {
            Trace.WriteLine("RssiView Disposed");
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public RssiViewModel ViewModel
        {
            get
            {
                // This is null whenever the DataContext is not an RssiViewModel, so callers check
                // for null before use.
                return this.DataContext as RssiViewModel;
            }
        }

        protected override void OnPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Only the current view model may drive the view, so the handler is taken off the old
            // one before it is attached to the new one.
            if (e.Property.Equals(DataContextProperty))
            {
                RssiViewModel oldData = e.OldValue as RssiViewModel;
                RssiViewModel newData = e.NewValue as RssiViewModel;

                if (oldData != null)
                {
                    oldData.PropertyChanged -= OnViewModelPropertyChanged;
                }

                if (newData != null)
                {
                    newData.PropertyChanged += OnViewModelPropertyChanged;
                    // A view model that already holds a trace is plotted now.
                    if (newData.RssiTrace != null)
                    {
                        // The trace is replayed first because the TimePosition case needs the
                        // axisConverter that the RssiTrace case builds.
                        OnViewModelPropertyChanged(newData, new PropertyChangedEventArgs("RssiTrace"));
                        OnViewModelPropertyChanged(newData, new PropertyChangedEventArgs("TimePosition"));
                    }
                }
            }

            // The base call keeps the normal dependency property handling for every property.
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Handlers read from ViewModel (the current DataContext), not from sender.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "RssiTrace":

                    RssiTrace trace = ViewModel.RssiTrace;

                    // No trace (the waterfall was cleared): the plot and the axis labels are
                    // emptied.
                    if (trace == null)
                    {
                        axisConverter = null;
                        plot.Trace = null;
                        dxSurface.DoRender();
                        break;
                    }

                    // The sample interval is the trace duration divided by the sample count,
                    // rounded to whole ticks; e.g. 10 s (100,000,000 ticks) over 400 samples gives
                    // 250,000 ticks, which is 25 ms.
                    TimeSpan interval = new TimeSpan((long)Math.Round((double)(trace.EndTime.Ticks - trace.StartTime.Ticks) / trace.Samples.Length));

                    axisConverter = new TimeAxisConverter(trace.StartTime, interval);

                    Span span = dxSurface.XSpan;
                    // Old limits are cleared so the previous trace's range cannot constrain the
                    // new one.
                    span.ResetLimits();

                    double minFullRangeLimit = axisConverter.GetAxisValue(trace.StartTime);
                    double maxFullRangeLimit = axisConverter.GetAxisValue(trace.EndTime);

                    // The smallest zoom width is 100 axis units, lowered to the full range for
                    // short traces; e.g. a full range of 40 gives a minimum and maximum width of
                    // 40, so no zooming is possible.
                    double fullRangeLimitMinSpan = 100;
                    
                    double fullRange = maxFullRangeLimit - minFullRangeLimit;

                    if (fullRangeLimitMinSpan > fullRange)
                    {
                        fullRangeLimitMinSpan = fullRange;
                    }

                    span.SetLimits(
                        minFullRangeLimit,
                        maxFullRangeLimit, 
                        fullRangeLimitMinSpan, 
                        fullRange);
                    
                    // The span is re-applied as the midpoint and width of span.Min..span.Max after
                    // the new limits; e.g. 0..400 gives a midpoint of 200 and a width of 400.
                    span.SetSpan((span.Max + span.Min) / 2, span.Max - span.Min);

                    // The converter is set before the trace so the plot maps times with the new
                    // converter.
                    plot.TimeConverter = axisConverter;
                    plot.Trace = ViewModel.RssiTrace;
                    dxSurface.DoRender();
                    break;

                case "TimePosition":

                    // This is ignored until an RssiTrace has built the converter.
                    if (ViewModel != null && axisConverter != null)
                    {
                        cursor.X = axisConverter.GetAxisValue(ViewModel.TimePosition);
                    }
                    break;

                case "Waterfall":
                    break;

                default:
                    break;
            }
        }

        protected virtual void dxSurface_MouseDown_CursorPlacement(object sender, MouseEventArgs e)
        {
            // Only left-button presses are recorded.
            if (e.Button == MouseButtons.Left)
            {
                mouseDownPoint = new Point(e.X, e.Y);
            }
        }
        protected virtual void dxSurface_MouseUp_CursorPlacement(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && mouseDownPoint != Point.Empty)
            {
                Point mouseUpPoint = new Point(e.X, e.Y);

                // This is the straight-line pixel distance between press and release. It must be
                // under 10 to count as a click, e.g. press (100,50) and release (106,58) gives
                // exactly 10, so no cursor is placed.
                float distance = (float)Math.Sqrt(Math.Pow(mouseUpPoint.X - mouseDownPoint.X, 2) + Math.Pow(mouseUpPoint.Y - mouseDownPoint.Y, 2));

                if (distance < 10.0f)
                {
                    Rectangle graphBounds = dxSurface.GraphBounds;

                    // The bounds test uses surface coordinates, before the offset below is
                    // subtracted.
                    if (graphBounds.Contains(mouseDownPoint))
                    {
                        // ConvertToXAxisFromGraphBounds expects coordinates relative to the graph
                        // area.
                        mouseDownPoint.X -= dxSurface.GraphBounds.X;
                        mouseDownPoint.Y -= dxSurface.GraphBounds.Y;

                        cursor.X = dxSurface.ConvertToXAxisFromGraphBounds(mouseDownPoint.X);
                    }
                }
                // A press is used by one release only.
                mouseDownPoint = Point.Empty;
            }
        }

        /// <summary>
        /// Horizontal grid lines are picked by height, taking the first match: at least 250 gives
        /// 10, 150 gives 5, 100 gives 4, 40 gives 1, and anything smaller gives none; e.g. a height
        /// of 120 gives 4.
        /// </summary>
        private void dxSurface_Resize(object sender, System.EventArgs e)
        {
            if (dxSurface.Height >= 250)
            {
                dxSurface.GridLinesHorizontal = 10; 
                return;
            }

            if (dxSurface.Height >= 150)
            {
                dxSurface.GridLinesHorizontal = 5; 
                return;
            } 

            if (dxSurface.Height >= 100)
            {
                dxSurface.GridLinesHorizontal = 4; 
                return;
            } 
            
            if (dxSurface.Height >= 40)
            {
                dxSurface.GridLinesHorizontal = 1; 
                return;
            } 
            
            dxSurface.GridLinesHorizontal = 0; // NO Grid
            return;
            
        }

    }

}
