/*
 * WPF user control whose constructor only builds its markup-defined content; it holds no logic of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    /// <summary>
    /// Interaction logic for PeakLegendView.xaml
    /// </summary>
    public partial class PeakLegendView : UserControl
    {
        public PeakLegendView()
        {
            // Loads the markup content, so named child elements are null until this call returns.
            InitializeComponent();
        }
    }
}
