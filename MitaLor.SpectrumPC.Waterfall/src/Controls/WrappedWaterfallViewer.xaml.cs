/*
 * Hosts a Windows Forms waterfall viewer in WPF and exposes its state as dependency properties.
 * Waterfall and CanSelectFrequency only push values into the inner viewer. SelectedTraceIndex and
 * FrequencySelection also flow back and bind two-way by default. The frequency span is kept in
 * step both ways with a GraphSpan, and the sync flag stops each write from echoing back. Selection
 * changes from the inner viewer are debounced by a 250 ms timer before reaching
 * FrequencySelection. Dispose stops the timer, unhooks the span and disposes the inner viewer.
 */
using System;
using System.ComponentModel;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Waterfall.Models;
using VALRADOR.Data.Waterfall;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using WaterfallFrequencyRange = VALRADOR.Data.Waterfall.Forms.WaterfallViewer.FrequencyRange;

namespace MitaLor.SpectrumPC.Waterfall.Controls
{
    /// <summary>
    /// Interaction logic for WrappedWaterfallViewer.xaml
    /// </summary>
    public partial class WrappedWaterfallViewer : WindowsFormsHost
    {
        /// <summary>
        /// Stays null in design mode.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Makes a repeated Dispose skip the cleanup.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// True while one side of the span sync writes to the other, so the change event this
        /// raises back is ignored.
        /// </summary>
        private bool sync;

        public WrappedWaterfallViewer()
        {
            InitializeComponent();
            // The viewer starts with its cursor on trace 0; this matches the default of -1, no
            // trace.
            WaterfallViewer.SelectedTraceIndex = -1;
            // A span of its own: the metadata default is one object shared by every viewer, so
            // unbound viewers would write their ranges into each other's span.
            FrequencySpan = new GraphSpan();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // 250 ms is the quiet period a selection must hold before it is written back.
                timer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Normal,
                    (o, e) => SetFrequencySelection(), Dispatcher);
                // This constructor starts the timer; it runs only after a selection change.
                timer.Stop();
            }
        }

        #region Dependency Propeties

        public static readonly DependencyProperty WaterfallProperty = DependencyProperty.Register("Waterfall",
            typeof (WaterfallDataSource), typeof (WrappedWaterfallViewer),
            new UIPropertyMetadata(null, OnWaterfallChanged));

        public WaterfallDataSource Waterfall
        {
            get { return (WaterfallDataSource) GetValue(WaterfallProperty); }
            set { SetValue(WaterfallProperty, value); }
        }

        private static void OnWaterfallChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            WrappedWaterfallViewer viewer = (WrappedWaterfallViewer) sender;
            // The as-cast gives null for a null value, which clears the inner viewer.
            viewer.WaterfallViewer.Waterfall = args.NewValue as WaterfallDataSource;
        }

        public static readonly DependencyProperty SelectedTraceIndexProperty =
            DependencyProperty.Register("SelectedTraceIndex", typeof (int), typeof (WrappedWaterfallViewer),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedTraceIndexChanged));

        public int SelectedTraceIndex
        {
            get { return (int) GetValue(SelectedTraceIndexProperty); }
            set { SetValue(SelectedTraceIndexProperty, value); }
        }

        private static void OnSelectedTraceIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            WrappedWaterfallViewer viewer = (WrappedWaterfallViewer)sender;
            viewer.WaterfallViewer.SelectedTraceIndex = (int)args.NewValue;
        }

        public static readonly DependencyProperty CanSelectFrequencyProperty =
            DependencyProperty.Register("CanSelectFrequency", typeof (bool), typeof (WrappedWaterfallViewer),
                new UIPropertyMetadata(false, OnCanSelectFrequencyChanged));

        public bool CanSelectFrequency
        {
            get { return (bool) GetValue(CanSelectFrequencyProperty); }
            set { SetValue(CanSelectFrequencyProperty, value); }
        }

        private static void OnCanSelectFrequencyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            WrappedWaterfallViewer viewer = (WrappedWaterfallViewer)sender;
            viewer.WaterfallViewer.EnableFrequencySelection = (bool)args.NewValue;
        }

        public static readonly DependencyProperty FrequencySpanProperty =
            DependencyProperty.Register("FrequencySpan", typeof (GraphSpan), typeof (WrappedWaterfallViewer),
                new UIPropertyMetadata(new GraphSpan(), OnFrequencySpanChanged), ValidateFrequencySpan);

        public GraphSpan FrequencySpan
        {
            get { return (GraphSpan) GetValue(FrequencySpanProperty); }
            set { SetValue(FrequencySpanProperty, value); }
        }

        private static void OnFrequencySpanChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            WrappedWaterfallViewer viewer = (WrappedWaterfallViewer) sender;
            GraphSpan oldSpan = args.OldValue as GraphSpan;
            GraphSpan newSpan = args.NewValue as GraphSpan;
            // Only the current span stays subscribed, and its range is applied to the viewer
            // immediately.
            if (oldSpan != null)
                oldSpan.SpanChanged -= viewer.OnSpanChanged;
            if (newSpan != null)
            {
                newSpan.SpanChanged += viewer.OnSpanChanged;
                viewer.WaterfallViewer.SetFrequency(newSpan.Start, newSpan.Stop);
            }
        }

        private static bool ValidateFrequencySpan(object o)
        {
            return o is GraphSpan;
        }

        private void OnWaterfallViewerViewChanged(object sender, EventArgs e)
        {
            if (sync)
                return;
            sync = true;
            // E.g. a zoom in the viewer sets the span here. The span raises SpanChanged, which
            // OnSpanChanged ignores because sync is still true.
            FrequencySpan.SetStartStop(WaterfallViewer.StartFrequency, WaterfallViewer.StopFrequency);
            sync = false;
        }

        private void OnSpanChanged(object sender, EventArgs e)
        {
            if (sync)
                return;
            sync = true;
            WaterfallViewer.SetFrequency(FrequencySpan.Start, FrequencySpan.Stop);
            sync = false;
        }

        private void OnWaterfallViewerSelectedTraceChanged(object sender, EventArgs e)
        {
            // Setting the property runs OnSelectedTraceIndexChanged, which writes the same index
            // back into the viewer.
            SelectedTraceIndex = WaterfallViewer.SelectedTraceIndex;
        }

        public static readonly DependencyProperty FrequencySelectionProperty =
            DependencyProperty.Register("FrequencySelection", typeof (FrequencyRange), typeof (WrappedWaterfallViewer),
                new FrameworkPropertyMetadata(new FrequencyRange(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnFrequencySelectionChanged));

        public FrequencyRange FrequencySelection
        {
            get { return (FrequencyRange) GetValue(FrequencySelectionProperty); }
            set { SetValue(FrequencySelectionProperty, value); }
        }

        private static void OnFrequencySelectionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            WrappedWaterfallViewer viewer = (WrappedWaterfallViewer)sender;
            FrequencyRange range = (FrequencyRange) args.NewValue;
            // The two range types are converted through center and width.
            viewer.WaterfallViewer.FrequencySelection = WaterfallFrequencyRange.FromCenterWidth(range.Center, range.Width);
        }

        private void OnWaterfallViewerFrequencySelectionChanged(object sender, EventArgs e)
        {
            // Each new change restarts the wait. E.g. changes every 100 ms produce a single write,
            // 250 ms after the last one.
            if (timer.IsEnabled)
                timer.Stop();
            timer.Start();
        }

        private void SetFrequencySelection()
        {
            // Stopping first makes the timer fire once per burst of changes.
            timer.Stop();
            // This runs OnFrequencySelectionChanged, which writes the same center and width back
            // into the inner viewer.
            FrequencySelection = FrequencyRange.FromCenterWidth(WaterfallViewer.FrequencySelection.Center,
                WaterfallViewer.FrequencySelection.Width);
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // A selection waiting to be written back would reach the disposed viewer.
                    if (timer != null)
                        timer.Stop();
                    // The span may outlive this control; its changes must no longer reach it.
                    FrequencySpan.SpanChanged -= OnSpanChanged;
                    WaterfallViewer.Dispose();
                    WaterfallViewer = null;
                }
                disposed = true;
            }
            // The base class is called on every call, including repeats after the first.
            base.Dispose(disposing);
        }

        public System.Drawing.Rectangle SpectrogramBounds
        {
            get { return WaterfallViewer.SpectrogramBounds; }
        }

        public void Pan(int x, int y)
        {
            WaterfallViewer.Pan(x, y);
        }

        public void DrawToBitmap(System.Drawing.Bitmap bitmap, System.Drawing.Rectangle rectangle)
        {
            WaterfallViewer.DrawToBitmap(bitmap, rectangle);
        }
    }
}
