/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML-defined layout in
 * its constructor.
 */
using System.Windows;
using System.Windows.Controls;
using MitaLor.SpectrumPC.Waterfall.ViewModels;

namespace MitaLor.SpectrumPC.Waterfall.Views {
    /// <summary>
    /// Interaction logic for GoToTraceNumber.xaml
    /// </summary>
    public partial class GoToTraceNumber : System.Windows.Controls.UserControl
    {
        public GoToTraceNumber()
        {
            InitializeComponent();
        }
    }
}
