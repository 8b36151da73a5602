// Stand-in for Prism 4's IModuleManager and ModuleManager (Microsoft.Practices.Prism.Modularity),
// written from their callers in this repository: builds each module of the catalog through the
// service locator (the Unity container, so constructors get the container, the region manager and
// the module manager injected) and initializes the modules in catalog order.
using System;
using CommonServiceLocator;

namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>
    /// Initializes the modules of the catalog.
    /// </summary>
    public interface IModuleManager
    {
        /// <summary>
        /// Initializes every module of the catalog not initialized yet, in catalog order.
        /// </summary>
        void Run();
    }

    /// <summary>
    /// Default <see cref="IModuleManager"/>.
    /// </summary>
    public class ModuleManager : IModuleManager
    {
        private readonly IServiceLocator serviceLocator;
        private readonly IModuleCatalog moduleCatalog;

        public ModuleManager(IServiceLocator serviceLocator, IModuleCatalog moduleCatalog)
        {
            this.serviceLocator = serviceLocator;
            this.moduleCatalog = moduleCatalog;
        }

        public void Run()
        {
            foreach (ModuleInfo module in moduleCatalog.Modules)
            {
                if (module.IsInitialized)
                    continue;
                IModule instance = (IModule)serviceLocator.GetInstance(module.ModuleType);
                instance.Initialize();
                module.IsInitialized = true;
            }
        }
    }
}
