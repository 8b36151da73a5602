using Microsoft.Practices.Prism.Modularity;
using Unity;
using Unity.Lifetime;
using MitaLor.SpectrumPC.Waterfall.Controllers;

namespace MitaLor.SpectrumPC.Waterfall
{
    /// <summary>
    /// Provides the spectrogram windows: creates the one waterfall controller, which opens .wfl
    /// files into MainRegion.
    /// </summary>
    public class WaterfallModule : IModule
    {
        private IUnityContainer container;

        public WaterfallModule(IUnityContainer container)
        {
            this.container = container;
        }

        public void Initialize()
        {
            // The container holds the one controller for the whole run; the FileOpenEvent
            // subscription alone would not keep it alive.
            this.container.RegisterType<IWaterfallController, WaterfallController>(new ContainerControlledLifetimeManager());

            // Resolved now so the controller subscribes to FileOpenEvent as soon as the module starts.
            this.container.Resolve<IWaterfallController>();
        }
    }
}
