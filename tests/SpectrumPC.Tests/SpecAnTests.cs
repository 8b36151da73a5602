/*
 * Tests the trace windows without loading a WPF view. Traces are built in memory, turned into
 * plots by GraphTraceManager, read through the cursor's MultiFunction, zoomed and panned by
 * TraceGraphViewModel, and listed by TraceAnalysisViewModel. MakeTrace copies dB values into each
 * segment's unmanaged buffer. The recording Controller shows which trace a new window was asked
 * for. Graph x values are in units of Resolution Hz, so a segment starting at 2 * Resolution
 * starts at x 2.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.SpecAn.Controllers;
using MitaLor.SpectrumPC.SpecAn.Graph;
using VALRADOR.Data;
using VALRADOR.Windows.DirectX.Graph;
using Xunit;

namespace SpectrumPC.Tests
{
  /// <summary>
  /// Trace windows (011): the plots and cursor readout of the graph, the span commands of
  /// TraceGraphViewModel and the trace list of TraceAnalysisViewModel. The WPF views cannot load
  /// here, nor can SpecAnController.OnOpenFiles, whose body names TraceAnalysisView.
  /// </summary>
  public class SpecAnTests : IDisposable
  {
    /// <summary>Hz per graph unit on the X axis (TraceGraphView.GraphResolution).</summary>
    const double Resolution = TraceGraphView.GraphResolution;

    readonly string folder = TestFiles.NewFolder();

    public void Dispose()
    {
      Directory.Delete(folder, true);
    }

    #region Helpers

    /// <summary>
    /// A trace of one segment per (start Hz, step Hz, dB values).
    /// </summary>
    static Trace MakeTrace(params Tuple<double, double, float[]>[] segments)
    {
      // Each tuple becomes one segment, in order. An amplitude offset of 0 and a resolution of 1
      // keep the dB values as given.
      var trace = new Trace();
      foreach (var s in segments)
      {
        var segment = new TraceSegment
        {
          FrequencySpan = new SpanProperties { Offset = s.Item1, Resolution = s.Item2 },
          AmplitudeSpan = new SpanProperties { Offset = 0, Resolution = 1 }
        };
        // The buffer holds one float per value, and Marshal.Copy fills it from the managed array
        // through the Data pointer.
        segment.CreateSegmentBuffer(typeof(float), s.Item3.Length);
        Marshal.Copy(s.Item3, 0, segment.Data, s.Item3.Length);
        trace.TraceSegments.Add(segment);
      }
      return trace;
    }

    static TraceViewModel MakeTraceViewModel(string name, double startHz, double stopHz)
    {
      // Four 0 dB points with a step of a quarter of the range, so 100 to 200 MHz gives 25 MHz
      // steps.
      return new TraceViewModel { Name = name, Trace = MakeTrace(Tuple.Create(startHz, (stopHz - startHz) / 4, new float[4])) };
    }

    /// <summary>
    /// Records each request for a new window; the overload with no trace records null.
    /// </summary>
    class Controller : ISpecAnController
    {
      public readonly List<TraceViewModel> NewWindows = new List<TraceViewModel>();
      public void NewGraphWindow() { NewWindows.Add(null); }
      public void NewGraphWindow(TraceViewModel trace) { NewWindows.Add(trace); }
    }

    #endregion

    #region The graph (GraphTraceManager, TracePlot, MultiFunction)

    [Fact]
    public void CursorReadout_IsTheHighestOfTheTracesPlotsAndNaNOutsideThem()
    {
      // Two segments overlapping between 2 and 3 graph units.
      var trace = new TraceViewModel
      {
        Name = "t",
        Trace = MakeTrace(
          Tuple.Create(0 * Resolution, Resolution, new float[] { -80, -60, -70, -90 }),
          Tuple.Create(2 * Resolution, Resolution, new float[] { -65, -75, -50 }))
      };
      var traces = new ObservableCollection<ITraceViewModel> { trace };
      var manager = new GraphTraceManager { Graph = new D3DGraph() };
      manager.Traces = traces;

      // There is one plot per segment, so two, and the manager's Plots list holds the same ones.
      List<TracePlot> plots = manager.GetPlots(trace);
      Assert.Equal(2, plots.Count);
      Assert.Equal(plots, manager.Plots);

      // The cursor's function, as TraceGraphView.UpdateCursorFunction builds it.
      var multiFunctionType = typeof(TracePlot).Assembly.GetType("MitaLor.SpectrumPC.SpecAn.Graph.MultiFunction");
      // MultiFunction is internal, so it is built by reflection from the plot list.
      var cursorFunction = (IFunction)Activator.CreateInstance(multiFunctionType, new object[] { plots });

      // At x 1, only the first segment has a point, -60; the second starts at 2.
      Assert.Equal(-60, cursorFunction.ComputeY(1));
      Assert.Equal(-70, cursorFunction.ComputeY(0.5));                 // halfway between -80 and -60
      Assert.Equal(-65, cursorFunction.ComputeY(2));                   // max(-70, -65)
      // The second segment's points are at 2, 3 and 4, and halfway from -75 to -50 is -62.5.
      Assert.Equal(-62.5, cursorFunction.ComputeY(3.5));               // only the second segment
      // Nothing is plotted before 0 or past the last point at 4, so the result is NaN.
      Assert.True(double.IsNaN(cursorFunction.ComputeY(-1)));
      Assert.True(double.IsNaN(cursorFunction.ComputeY(4.5)));
      Assert.Equal(-60, cursorFunction.PeakYOverRange(0.5, 1.5));      // the point inside the range
      Assert.Equal(-50, cursorFunction.PeakYOverRange(1.5, 9));        // the range runs past the end
      // At 1.75 the first segment runs from -60 at 1 to -70 at 2, so -60 - 0.75 × 10 = -67.5.
      Assert.Equal(-67.5, cursorFunction.PeakYOverRange(1.75, 1.75)); // on the line between points
      Assert.True(double.IsNaN(cursorFunction.PeakYOverRange(5, 6)));

      // Removing the trace from the observed collection drops its plots from the manager.
      traces.Remove(trace);

      Assert.Null(manager.GetPlots(trace));
      Assert.Empty(manager.Plots);
    }

    [Fact]
    public void Plots_AreRecomputedWhenTheirTracesColourOrSelectionChanges()
    {
      var trace = MakeTraceViewModel("t", 1e6, 2e6);
      var manager = new GraphTraceManager { Graph = new D3DGraph() };
      manager.Traces = new ObservableCollection<ITraceViewModel> { trace };
      TracePlot plot = manager.GetPlots(trace).Single();

      // Clearing the flag first shows that the colour change set it again.
      plot.ComputePointsNeeded = false;
      trace.Color = System.Drawing.Color.Red;
      Assert.True(plot.ComputePointsNeeded);

      plot.ComputePointsNeeded = false;
      trace.Selected = true;
      Assert.True(plot.ComputePointsNeeded);

      trace.Visible = false;
      Assert.False(plot.Visible);
    }

    #endregion

    #region Span commands (TraceGraphViewModel)

    [Fact]
    public void GraphSpan_StartsOnTheFirstTracesAndItsLimitsFollowLaterOnes()
    {
      var graph = new TraceGraphViewModel();
      int zoomOutChanges = 0;
      graph.ZoomOutCommand.CanExecuteChanged += (s, e) => zoomOutChanges++;

      // The first trace sets both the limits and the view to 100..200 MHz, with the cursor at the
      // 150 MHz centre. The view already fills the limits, so Zoom Out is disabled.
      graph.Traces.Add(MakeTraceViewModel("a", 100e6, 200e6));

      Assert.Equal(new[] { 100e6, 200e6 }, new[] { graph.GraphSpan.Start, graph.GraphSpan.Stop });
      Assert.Equal(150e6, graph.CursorFrequency);
      Assert.False(graph.ZoomOutCommand.CanExecute(null));

      // Reset so that only re-queries caused by the second trace are counted.
      zoomOutChanges = 0;
      graph.Traces.Add(MakeTraceViewModel("b", 50e6, 120e6));

      // The view is kept; the limits grow, so zooming out becomes possible and is re-queried.
      Assert.Equal(new[] { 100e6, 200e6 }, new[] { graph.GraphSpan.Start, graph.GraphSpan.Stop });
      Assert.Equal(new[] { 50e6, 200e6 }, new[] { graph.GraphSpan.Min, graph.GraphSpan.Max });
      Assert.True(graph.ZoomOutCommand.CanExecute(null));
      Assert.True(zoomOutChanges > 0);
    }

    [Fact]
    public void GraphSpan_TakesATraceNarrowerThanTheMinimumZoomWidth()
    {
      var graph = new TraceGraphViewModel();

      // The 1 MHz trace is narrower than the 5 MHz minimum zoom width, yet it is still shown as
      // exactly 100..101 MHz.
      graph.Traces.Add(MakeTraceViewModel("narrow", 100e6, 101e6));

      Assert.Equal(new[] { 100e6, 101e6 }, new[] { graph.GraphSpan.Start, graph.GraphSpan.Stop });
      Assert.False(graph.ZoomInCommand.CanExecute(null));
    }

    [Fact]
    public void ZoomStepAndFit_StayInsideTheTracesAndAreEnabledByTheirRules()
    {
      var graph = new TraceGraphViewModel();
      graph.Traces.Add(MakeTraceViewModel("a", 0, 400e6));
      graph.CursorFrequency = 100e6;

      // Halving 400 MHz around 100 MHz gives exactly 0..200 MHz.
      graph.ZoomInCommand.Execute(null);        // 200 MHz wide around the cursor, pulled inside 0..400 MHz

      Assert.Equal(new[] { 0, 200e6 }, new[] { graph.GraphSpan.Start, graph.GraphSpan.Stop });
      // At the lower limit Step Left is disabled. Step Right moves by a whole width of 200 MHz.
      Assert.False(graph.StepLeftCommand.CanExecute(null));
      Assert.True(graph.StepRightCommand.CanExecute(null));

      graph.StepRightCommand.Execute(null);

      Assert.Equal(new[] { 200e6, 400e6 }, new[] { graph.GraphSpan.Start, graph.GraphSpan.Stop });
      Assert.True(graph.StepLeftCommand.CanExecute(null));
      Assert.False(graph.StepRightCommand.CanExecute(null));

      // The width halves through 200, 100, 50, 25, 12.5 and 6.25 MHz. Halving again would go below
      // the minimum, so the width stops at 5 MHz and Zoom In turns off.
      while (graph.ZoomInCommand.CanExecute(null))
        graph.ZoomInCommand.Execute(null);

      Assert.Equal(5e6, graph.GraphSpan.Width);  // the minimum zoom width

      // Fit All returns to the whole 0..400 MHz limits, where Zoom Out is disabled.
      graph.FitAllCommand.Execute(null);

      Assert.Equal(new[] { 0, 400e6 }, new[] { graph.GraphSpan.Start, graph.GraphSpan.Stop });
      Assert.False(graph.ZoomOutCommand.CanExecute(null));
    }

    #endregion

    #region Trace list (TraceAnalysisViewModel)

    [Fact]
    public void TraceList_KeepsOneSelectedTraceAndNeverLosesTheLast()
    {
      var controller = new Controller();
      var window = new TraceAnalysisViewModel(new TraceGraphViewModel(), null, controller);
      var a = MakeTraceViewModel("a", 100e6, 200e6);
      var b = MakeTraceViewModel("b", 300e6, 400e6);
      window.Traces.Add(a);
      window.Traces.Add(b);

      // The first trace added becomes selected, and with two traces either can be removed.
      Assert.Same(a, window.SelectedTrace);
      Assert.True(window.RemoveTraceCommand.CanExecute(a));

      // Selecting b clears a's flag and moves the selection of both the window and the graph.
      b.Selected = true;                         // a click in the list

      Assert.False(a.Selected);
      Assert.Same(b, window.SelectedTrace);
      Assert.Same(b, window.TraceGraphViewModel.SelectedTrace);

      window.SnapSpanCommand.Execute(b);

      Assert.Equal(new[] { 300e6, 400e6 }, new[] { window.TraceGraphViewModel.GraphSpan.Start, window.TraceGraphViewModel.GraphSpan.Stop });

      // A new view takes b out of this window. The controller receives b and a is selected again.
      // As the last trace, a can be neither removed nor moved to a new view.
      window.CreateNewViewCommand.Execute(b);

      Assert.Equal(new[] { b }, controller.NewWindows);
      Assert.Equal(new ITraceViewModel[] { a }, window.Traces);
      Assert.Same(a, window.SelectedTrace);
      Assert.False(window.RemoveTraceCommand.CanExecute(a));
      Assert.False(window.CreateNewViewCommand.CanExecute(a));
    }

    [Fact]
    public void OpenFiles_AddsTheReadableTraceFilesToTheWindow()
    {
      var window = new TraceAnalysisViewModel(new TraceGraphViewModel(), null, new Controller());
      string peak = Path.Combine(folder, "sweep.peak");
      // Writes a .peak trace file whose start frequency, 10e6 Hz, is checked below as
      // MinFrequency.
      TestFiles.WriteO2Trace(peak, TestFiles.Product, 7, 10e6, 1e6, -150f, 0.5f, new byte[] { 0, 100, 200 });

      // No list.signals file is written, so only the .peak path can become a trace.
      window.OpenFiles(new[] { peak, Path.Combine(folder, "list.signals") });

      var trace = (TraceViewModel)window.Traces.Single();
      // The trace is named after its file without the extension, and it becomes the graph's
      // selected trace.
      Assert.Equal("sweep", trace.Name);
      Assert.Equal(10e6, trace.Trace.MinFrequency);
      Assert.Same(trace, window.TraceGraphViewModel.SelectedTrace);
    }

    #endregion
  }
}
