/*
 * When the module initializes, it registers the site project service and the site controller in
 * the container as single shared instances. It then resolves the controller once, so the
 * controller exists from start-up. The attribute makes this module load only after the module
 * named SpectrumPCModule.
 */
using Microsoft.Practices.Prism.Regions;
using Unity;
using Unity.Lifetime;
using MitaLor.SpectrumPC.Sites.Controllers;
using MitaLor.SpectrumPC.Sites.Services;
using Microsoft.Practices.Prism.Modularity;

namespace MitaLor.SpectrumPC.Sites
{
    [ModuleDependency("SpectrumPCModule")]
    public class SiteModule : IModule 
    {
        private readonly IUnityContainer container;
        private readonly IRegionManager regionManager;
        public SiteModule(IUnityContainer container, IRegionManager manager)
        {
            this.container = container;
            this.regionManager = manager;
        }

        public void Initialize()
        {
            var mainRegion = regionManager.Regions["MainRegion"];
            // With ContainerControlledLifetimeManager, every resolve returns the same instance, so
            // all consumers share one open site.
            container.RegisterType<ISiteProject, SiteProject>(new ContainerControlledLifetimeManager());
            container.RegisterType<ISiteController, SiteController>(new ContainerControlledLifetimeManager());
            // Create the SiteController.
            container.Resolve<ISiteController>();

        }
    }
}
