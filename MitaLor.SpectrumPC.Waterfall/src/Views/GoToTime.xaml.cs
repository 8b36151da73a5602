/*
 * Code-behind for a WPF user control whose constructor loads its XAML layout; its preview key-down
 * override has an empty body and does not call the base handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using MitaLor.SpectrumPC.Waterfall.ViewModels;

namespace MitaLor.SpectrumPC.Waterfall.Views
{
    /// <summary>
    /// Interaction logic for GoToTime.xaml
    /// </summary>
    public partial class GoToTime : System.Windows.Controls.UserControl
    {
        public GoToTime()
        {
            InitializeComponent();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
        }
    }
}
