/*
 * Defines a stateless view model with only a parameterless constructor.
 */
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    class SignalMarkersViewModel
    {
        public SignalMarkersViewModel()
        {
        }
    }
}
