using System;
using System.Windows;
using MitaLor.SpectrumPC.Waterfall.ViewModels;

namespace MitaLor.SpectrumPC.Waterfall.Views
{
    /// <summary>
    /// Interaction logic for WaterfallAnalysisView.xaml: a docked window with the waterfall, its RSSI
    /// plot, the go-to fields and the recording's properties. The controller sets the DataContext.
    /// </summary>
    public partial class WaterfallAnalysisView : MitaLor.SpectrumPC.Infrastructure.Views.DockingViewBase
    {
        public WaterfallAnalysisView()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
        }

        public WaterfallAnalysisViewModel ViewModel
        {
            get { return DataContext as WaterfallAnalysisViewModel; }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            WaterfallAnalysisViewModel oldData = e.OldValue as WaterfallAnalysisViewModel;
            WaterfallAnalysisViewModel newData = e.NewValue as WaterfallAnalysisViewModel;

            if (oldData != null)
            {
                oldData.Removed -= OnViewModelRemoved;
            }

            if (newData != null)
            {
                newData.Removed += OnViewModelRemoved;
            }
        }

        /// <summary>
        /// The window has closed and the controller, subscribed first, has detached the waterfall
        /// from the views; only then are the hosted viewer and graph released.
        /// </summary>
        private void OnViewModelRemoved(object sender, EventArgs e)
        {
            ((WaterfallAnalysisViewModel)sender).Removed -= OnViewModelRemoved;
            waterfallView.Dispose();
            rssiView.Dispose();
        }
    }
}
