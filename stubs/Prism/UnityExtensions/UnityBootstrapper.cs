// Stand-in for Prism 4's UnityBootstrapper (Microsoft.Practices.Prism.UnityExtensions), written from
// its callers in this repository. Run() starts the application in Prism's order: module catalog,
// Unity container with the Prism services, service locator, region adapter mappings, default region
// behaviors, shell, the shell's regions, InitializeShell, then the modules in catalog order.
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using Unity.Lifetime;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    /// <summary>
    /// Base of the application's bootstrapper: the application supplies the shell and the modules.
    /// </summary>
    public abstract class UnityBootstrapper
    {
        /// <summary>
        /// The container, made by <see cref="Run"/>.
        /// </summary>
        public IUnityContainer Container { get; protected set; }

        /// <summary>
        /// The module catalog, made by <see cref="Run"/>.
        /// </summary>
        protected IModuleCatalog ModuleCatalog { get; set; }

        /// <summary>
        /// The shell, made by <see cref="CreateShell"/>.
        /// </summary>
        protected DependencyObject Shell { get; set; }

        /// <summary>
        /// Starts the application; returns once the modules are initialized.
        /// </summary>
        public void Run()
        {
            ModuleCatalog = new ModuleCatalog();
            ConfigureModuleCatalog();

            Container = new UnityContainer();
            ConfigureContainer();
            IServiceLocator serviceLocator = Container.Resolve<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => serviceLocator);

            ConfigureRegionAdapterMappings();
            // The behaviors that every region gets.
            ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>()
                .AddIfMissing(RegionActiveAwareBehavior.BehaviorKey, typeof(RegionActiveAwareBehavior));

            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                InitializeShell();
            }

            Container.Resolve<IModuleManager>().Run();
        }

        /// <summary>
        /// Adds the modules to <see cref="ModuleCatalog"/>.
        /// </summary>
        protected virtual void ConfigureModuleCatalog()
        {
        }

        /// <summary>
        /// Registers the catalog, the service locator and the Prism services as singletons.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            Container.RegisterInstance<IModuleCatalog>(ModuleCatalog);
            Container.RegisterInstance<IServiceLocator>(new UnityServiceLocatorAdapter(Container));
            Container.RegisterType<IModuleManager, ModuleManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<RegionAdapterMappings>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IRegionBehaviorFactory, RegionBehaviorFactory>(new ContainerControlledLifetimeManager());
        }

        /// <summary>
        /// Maps ContentControl and ItemsControl to their region adapters.
        /// </summary>
        protected virtual RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            RegionAdapterMappings regionAdapterMappings = ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
            regionAdapterMappings.RegisterMapping(typeof(ContentControl), ServiceLocator.Current.GetInstance<ContentControlRegionAdapter>());
            regionAdapterMappings.RegisterMapping(typeof(ItemsControl), ServiceLocator.Current.GetInstance<ItemsControlRegionAdapter>());
            return regionAdapterMappings;
        }

        /// <summary>
        /// Makes the shell window.
        /// </summary>
        protected abstract DependencyObject CreateShell();

        /// <summary>
        /// Called once the shell and its regions exist.
        /// </summary>
        protected virtual void InitializeShell()
        {
        }
    }
}
