using System;
using System.Windows.Media;
using Unity;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    /// <summary>
    /// Interaction logic for TraceAnalysisView.xaml: a docked window with a trace list and the graph
    /// of its traces.
    /// </summary>
    public partial class TraceAnalysisView : MitaLor.SpectrumPC.Infrastructure.Views.DockingViewBase
    {
        /// <summary>
        /// Unity sets this on resolve, through the view model's longest constructor, so the view
        /// model has the dialog service and the controller.
        /// </summary>
        [Dependency]
        public TraceAnalysisViewModel ViewModel
        {
            get
            {
                return DataContext as TraceAnalysisViewModel;
            }
            set
            {
                DataContext = value;
            }
        }

        public TraceAnalysisView()
        {
            InitializeComponent();

            Closed += OnClosed;
        }

        /// <summary>
        /// A closed window releases its graph, which otherwise keeps its Direct3D device and render
        /// loop.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            Closed -= OnClosed;

            if (VisualTreeHelper.GetChildrenCount(graphHost) > 0)
            {
                var presenter = VisualTreeHelper.GetChild(graphHost, 0);

                if (VisualTreeHelper.GetChildrenCount(presenter) > 0)
                {
                    var graphView = VisualTreeHelper.GetChild(presenter, 0) as TraceGraphView;

                    if (graphView != null)
                        graphView.Dispose();
                }
            }
        }
    }
}
