/*
 * Declares the controller contract for opening graph windows, either empty or showing a given
 * trace view model.
 */
using Microsoft.Practices.Prism.Regions;
using Unity;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Infrastructure.Views;
using MitaLor.SpectrumPC.SpecAn.Graph;

namespace MitaLor.SpectrumPC.SpecAn.Controllers
{
    public interface ISpecAnController
    {
        void NewGraphWindow();

        void NewGraphWindow(TraceViewModel trace);
    }
}
