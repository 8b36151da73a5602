namespace MitaLor.SpectrumPC.Signals.Views
{
    /// <summary>
    /// A docked window listing the signals of one signal list. Closed comes from DockingViewBase
    /// when its docking window closes.
    /// </summary>
    public partial class SignalListView : MitaLor.SpectrumPC.Infrastructure.Views.DockingViewBase
    {
        private SignalListViewModel viewModel;

        /// <summary>
        /// Unity injects this after the constructor runs, and it becomes the DataContext.
        /// </summary>
        [Unity.Dependency]
        public SignalListViewModel ViewModel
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

        public SignalListView()
        {
            InitializeComponent();
        }
    }
}
