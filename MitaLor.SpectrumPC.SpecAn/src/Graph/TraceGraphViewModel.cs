/*
 * Holds the state behind one trace graph: a collection of trace view models, a frequency cursor
 * and a GraphSpan that sets the visible window and its limits. Zoom, fit and step commands act on
 * the GraphSpan, and their enabled state is refreshed whenever the span or its limits change. When
 * the trace collection changes, the limits are recomputed from the traces' frequency ranges if
 * AutoLimits is on. The first time any trace has data, the span is fitted to it and the cursor is
 * centred. Moving the cursor raises CursorChanged as well as a property change.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using VALRADOR.Data;
using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    public class TraceGraphViewModel : ViewModelBase, ITraceGraphViewModel, IRemovable
    {
        #region Constructor

        public TraceGraphViewModel()
        {
            Traces = new ObservableCollection<ITraceViewModel>();
            AutoLimits = true;

            ZoomInCommand = new DelegateCommand(ZoomIn, CanZoomIn);
            ZoomOutCommand = new DelegateCommand(ZoomOut, CanZoomOut);
            FitAllCommand = new DelegateCommand(FitAll, CanFitAll);
            StepLeftCommand = new DelegateCommand(StepLeft, CanStepLeft);
            StepRightCommand = new DelegateCommand(StepRight, CanStepRight);

            // Until traces arrive, the limits run from 0 to 5e6 with a minimum width equal to that
            // whole range, which CanZoomIn compares against.
            GraphSpan = new GraphSpan();
            GraphSpan.SetLimits(0, 5e6, 5e6, double.PositiveInfinity);
        }

        #endregion

        #region Fields

        private ObservableCollection<ITraceViewModel> traces;
        private ITraceViewModel selectedTrace;
        private GraphSpan graphSpan;
        private double cursorFrequency;
        /// <summary>
        /// Stays true until the span has been fitted to trace data once. After that, collection
        /// changes only adjust the limits and leave the current view alone.
        /// </summary>
        private bool initSpan = true;
        private bool userZoomable = true;

        #endregion

        #region Public Properties

        public double CursorFrequency
        {
            get
            {
                return cursorFrequency;
            }

            set
            {
                // Equals counts NaN as equal to NaN, so setting NaN twice is treated as no change,
                // whereas != would always report a change.
                if (cursorFrequency.Equals(value) == false)
                {
                    cursorFrequency = value;
                    OnCursorChanged(EventArgs.Empty);
                    RaisePropertyChanged(() => CursorFrequency);
                }
            }
        }

        public ITraceViewModel SelectedTrace
        {
            get
            {
                return selectedTrace;
            }

            set
            {
                if (selectedTrace != value)
                {
                    selectedTrace = value;
                    RaisePropertyChanged(() => SelectedTrace);
                }
            }
        }

        public GraphSpan GraphSpan
        {
            get
            {
                return graphSpan;
            }

            set
            {
                // The handlers move from the old span to the new one, so a replaced span no longer
                // refreshes the commands.
                if (ReferenceEquals(graphSpan, value) == false)
                {
                    if (GraphSpan != null)
                    {
                        GraphSpan.SpanChanged -= OnSpanChanged;
                        GraphSpan.LimitsChanged -= OnSpanChanged;
                    }

                    graphSpan = value;

                    if (GraphSpan != null)
                    {
                        GraphSpan.SpanChanged += OnSpanChanged;
                        // SetLimits may move the span too, but raises only LimitsChanged.
                        GraphSpan.LimitsChanged += OnSpanChanged;
                    }

                    RaisePropertyChanged(() => GraphSpan);
                }
            }
        }

        public bool UserZoomable
        {
            get { return userZoomable; }
            set
            {
                userZoomable = value;
                RaisePropertyChanged(() => UserZoomable);
            }
        }

        /// <summary>
        /// Only OnTracesCollectionChanged reads this flag, so changing it recomputes nothing until
        /// the collection next changes.
        /// </summary>
        public bool AutoLimits { get; set; }

        public ObservableCollection<ITraceViewModel> Traces
        {
            get
            {
                return traces;
            }

            set
            {
                // Only adds, removes and resets of the collection are observed, not a later change
                // to an item's Trace. Assigning a new collection does not by itself recompute the
                // limits or the span.
                if (Traces != value)
                {
                    if (traces != null)
                    {
                        traces.CollectionChanged -= OnTracesCollectionChanged;
                    }

                    traces = value;
                    RaisePropertyChanged(() => Traces);

                    if (traces != null)
                    {
                        traces.CollectionChanged += OnTracesCollectionChanged;
                    }
                }
            }
        }
        #endregion

        #region Commands

        public System.Windows.Input.ICommand ZoomInCommand { get; private set; }

        public System.Windows.Input.ICommand ZoomOutCommand { get; private set; }

        public System.Windows.Input.ICommand FitAllCommand { get; private set; }

        public System.Windows.Input.ICommand StepLeftCommand { get; private set; }

        public System.Windows.Input.ICommand StepRightCommand { get; private set; }

        private bool CanZoomIn()
        {
            return GraphSpan.Width > GraphSpan.MinWidth;
        }

        private void ZoomIn()
        {
            GraphSpan.ZoomIn(cursorFrequency);
        }

        private bool CanZoomOut()
        {
            // Zooming out is allowed only while the width is below both MaxWidth and the full
            // limit range. For example, limits 0 to 5e6 with a width of 5e6 disable it.
            return GraphSpan.Width < GraphSpan.MaxWidth && GraphSpan.Width < (GraphSpan.Max - GraphSpan.Min);
        }

        private void ZoomOut()
        {
            GraphSpan.ZoomOut(cursorFrequency);
        }

        private bool CanFitAll()
        {
            // Enabled once any trace holds data. Its state is refreshed only when the collection
            // changes.
            return (Traces.Where(x => x.Trace != null).Any());
        }

        private void FitAll()
        {
            // Fits the span from the lowest MinFrequency to the highest MaxFrequency across all
            // traces that have data.
            var traces = Traces.Where(x => x.Trace != null).Select(x => x.Trace);

            if (traces.Any())
            {
                GraphSpan.SetStartStop(traces.Min(x => x.MinFrequency), traces.Max(x => x.MaxFrequency));
            }
        }

        private bool CanStepLeft()
        {
            // Requires Start to exceed Min by more than 1, and each step shifts the span by one
            // full width.
            return GraphSpan.Start > GraphSpan.Min + 1;
        }

        private void StepLeft()
        {
            GraphSpan.MoveLeft(GraphSpan.Width);
        }

        private bool CanStepRight()
        {
            return GraphSpan.Stop < GraphSpan.Max - 1;
        }

        private void StepRight()
        {
            GraphSpan.MoveRight(GraphSpan.Width);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Runs on both SpanChanged and LimitsChanged. FitAll is not refreshed here because it
        /// depends only on trace data.
        /// </summary>
        private void OnSpanChanged(object sender, EventArgs args)
        {
            ((DelegateCommand) ZoomInCommand).RaiseCanExecuteChanged();
            ((DelegateCommand) ZoomOutCommand).RaiseCanExecuteChanged();
            ((DelegateCommand) StepLeftCommand).RaiseCanExecuteChanged();
            ((DelegateCommand) StepRightCommand).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event EventHandler CursorChanged = (s, e) => { };

        private void InitSpan()
        {
            var traces = Traces.Where(x => x.Trace != null).Select(x => x.Trace);

            if (traces.Any())
            {
                GraphSpan.SetStartStop(traces.Min(x => x.MinFrequency), traces.Max(x => x.MaxFrequency));
                // The cursor goes to the span midpoint: traces covering 1e6 to 3e6 put it at 2e6.
                CursorFrequency = (GraphSpan.Start + GraphSpan.Stop)/2;
                // Cleared only when some trace had data, so adding trace view models without data
                // keeps the first fit pending.
                initSpan = false;
            }
        }

        private void UpdateLimits()
        {
            var traces = Traces.Where(x => x.Trace != null).Select(x => x.Trace);

            if (traces.Any())
            {
                var min = traces.Min(x => x.MinFrequency);
                var max = traces.Max(x => x.MaxFrequency);

                // The limits become the union of all trace ranges and keep the current MinWidth,
                // narrowed to that range when the traces span less (SetLimits refuses a wider one).
                // If no trace has data, the limits stay as they were.
                GraphSpan.SetLimits(min, max, Math.Min(GraphSpan.MinWidth, max - min), double.PositiveInfinity);
            }

            // Runs even when no trace has data, so a cursor that lies outside unchanged limits is
            // still moved to the centre.
            if (GraphSpan.LimitsContain(CursorFrequency) == false)
            {
                CursorFrequency = GraphSpan.Center;
            }
        }

        private void OnTracesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Limits are updated before InitSpan, so the span fitted there is set against the
            // already recomputed limits.
            if (AutoLimits)
            {
                UpdateLimits();
            }

            if (initSpan && Traces.Count > 0)
            {
                InitSpan();
            }

            ((DelegateCommand) FitAllCommand).RaiseCanExecuteChanged();
        }

        protected virtual void OnCursorChanged(EventArgs args)
        {
            CursorChanged(this, args);
        }

        #endregion
    }
}
