/*
 * Docking view whose Unity-injected view model, set through ViewModel, also becomes the data
 * context its XAML bindings read from.
 */
using System.Windows.Controls;

namespace MitaLor.SpectrumPC.Common.Views
{
    public partial class HtmlView : MitaLor.SpectrumPC.Infrastructure.Views.DockingViewBase
    {
        private HtmlViewModel viewModel;
        [Unity.Dependency]
        public HtmlViewModel ViewModel
        {
            get
            {
                return viewModel;
            }
            set
            {
                this.DataContext = value;
                viewModel = value;
            }
        }

        public HtmlView()
        {
            // Builds the XAML tree; Unity sets ViewModel only after this constructor returns.
            InitializeComponent();
        }

    }
}
