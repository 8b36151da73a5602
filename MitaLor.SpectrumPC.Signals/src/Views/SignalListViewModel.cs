using MitaLor.SpectrumPC.Infrastructure.Views;
using VALRADOR.Data;

namespace MitaLor.SpectrumPC.Signals.Views
{
    /// <summary>
    /// The signal list shown in one SignalListView.
    /// </summary>
    public class SignalListViewModel : ViewModelBase
    {
        SignalCollection signals;

        /// <summary>
        /// The title of the docking window.
        /// </summary>
        public string Title
        {
            get { return "Signal List"; }
        }

        /// <summary>
        /// Set by the controller after the view is resolved, so the view's binding is told of it.
        /// </summary>
        public SignalCollection Signals
        {
            get { return signals; }
            set
            {
                signals = value;
                RaisePropertyChanged(() => Signals);
            }
        }
    }
}
