using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using VALRADOR.Data;
using VALRADOR.Windows.DirectX.Graph;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    /// <summary>
    /// Keeps the plots of a graph's traces on its D3D graph: one TracePlot per trace segment, added
    /// when a trace joins Traces and removed when it leaves. Plots holds every plot on the graph.
    /// Colour, selection and visibility changes of a trace redraw its plots.
    /// </summary>
    public class GraphTraceManager
    {
        ObservableCollection<ITraceViewModel> traces;
        readonly Dictionary<ITraceViewModel, List<TracePlot>> tracePlots = new Dictionary<ITraceViewModel, List<TracePlot>>();

        public ObservableCollection<IPlot> Plots { get; private set; }
        
        /// <summary>
        /// The traces to plot; setting another collection replaces all plots.
        /// </summary>
        public ObservableCollection<ITraceViewModel> Traces
        {
            get { return traces; }
            set
            {
                if (traces != value)
                {
                    if (traces != null)
                    {
                        traces.CollectionChanged -= OnTracesCollectionChanged;

                        foreach (var trace in tracePlots.Keys.ToList())
                            RemoveTrace(trace);
                    }

                    traces = value; 

                    if (traces != null)
                    {
                        traces.CollectionChanged += OnTracesCollectionChanged;

                        foreach (var trace in traces)
                            AddTrace(trace);
                    }
                }
            }
        }

        /// <summary>
        /// The graph the plots are drawn on.
        /// </summary>
        public D3DGraph Graph { get; set; }

        public GraphTraceManager()
        {
            Plots = new ObservableCollection<IPlot>();
        }

        /// <summary>
        /// Replaces the plots of the trace with new ones made from its current data.
        /// </summary>
        public void CreatePlotsForTrace(ITraceViewModel trace)
        {
            RemovePlots(trace);

            var plots = new List<TracePlot>();

            if (trace.Trace != null)
            {
                foreach (TraceSegment segment in trace.Trace.TraceSegments)
                    plots.Add(new TracePlot((TraceViewModel)trace, segment));
            }

            tracePlots[trace] = plots;

            foreach (var plot in plots)
            {
                Plots.Add(plot);
                Graph.AddPlot(plot);
            }

            Graph.DoRender();
        }

        /// <summary>
        /// The plots of the trace, or null when none were made for it.
        /// </summary>
        public List<TracePlot> GetPlots(ITraceViewModel trace)
        {
            List<TracePlot> plots;
            tracePlots.TryGetValue(trace, out plots);
            return plots;
        }

        void OnTracesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every trace no longer in the collection goes; this covers a Reset, which gives no
            // OldItems.
            foreach (var trace in tracePlots.Keys.Where(x => !traces.Contains(x)).ToList())
                RemoveTrace(trace);

            if (e.NewItems != null)
            {
                foreach (ITraceViewModel trace in e.NewItems)
                    AddTrace(trace);
            }
        }

        void OnTracePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            List<TracePlot> plots = GetPlots((ITraceViewModel)sender);

            if (plots == null)
                return;

            // Colour and selection are written into the vertices; visibility is read when drawing.
            if (e.PropertyName == "Color" || e.PropertyName == "Selected")
            {
                foreach (var plot in plots)
                    plot.ComputePointsNeeded = true;
            }

            Graph.DoRender();
        }

        void AddTrace(ITraceViewModel trace)
        {
            ((INotifyPropertyChanged)trace).PropertyChanged += OnTracePropertyChanged;

            // The view may already have made the plots of the selected trace.
            if (GetPlots(trace) == null)
                CreatePlotsForTrace(trace);
        }

        void RemoveTrace(ITraceViewModel trace)
        {
            ((INotifyPropertyChanged)trace).PropertyChanged -= OnTracePropertyChanged;
            RemovePlots(trace);
            tracePlots.Remove(trace);
            Graph.DoRender();
        }

        void RemovePlots(ITraceViewModel trace)
        {
            List<TracePlot> plots = GetPlots(trace);

            if (plots != null)
            {
                foreach (var plot in plots)
                {
                    Plots.Remove(plot);
                    Graph.RemovePlot(plot);
                }
            }
        }
    }
}
