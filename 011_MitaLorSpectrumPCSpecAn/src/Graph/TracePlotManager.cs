using System.Collections.ObjectModel;
using System.Windows;
using VALRADOR.Windows.DirectX.Graph;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    /// <summary>
    /// Holds a Traces reference and a Plots property; nothing shown here ever assigns Plots, so it
    /// stays null.
    /// </summary>
    public class TracePlotManager
    {
        ObservableCollection<TraceViewModel> traces;

        public ObservableCollection<IPlot> Plots { get; private set; }
        
        public ObservableCollection<TraceViewModel> Traces
        {
            get { return traces; }
            set
            {
                traces = value; 
            }
        }

        public TracePlotManager()
        {
        }
    }
}
