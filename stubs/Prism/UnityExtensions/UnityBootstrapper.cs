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
        /// The container, made by <see cref="CreateContainer"/>.
        /// </summary>
        public IUnityContainer Container { get; protected set; }

        /// <summary>
        /// The module catalog, made by <see cref="CreateModuleCatalog"/>.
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
            ModuleCatalog = CreateModuleCatalog();
            ConfigureModuleCatalog();

            Container = CreateContainer();
            ConfigureContainer();
            ConfigureServiceLocator();

            ConfigureRegionAdapterMappings();
            ConfigureDefaultRegionBehaviors();

            Shell = CreateShell();
            if (Shell != null)
            {
                RegionManager.SetRegionManager(Shell, Container.Resolve<IRegionManager>());
                RegionManager.UpdateRegions();
                InitializeShell();
            }

            InitializeModules();
        }

        /// <summary>
        /// A new, empty <see cref="ModuleCatalog"/>.
        /// </summary>
        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        /// <summary>
        /// Adds the modules to <see cref="ModuleCatalog"/>.
        /// </summary>
        protected virtual void ConfigureModuleCatalog()
        {
        }

        /// <summary>
        /// A new Unity container.
        /// </summary>
        protected virtual IUnityContainer CreateContainer()
        {
            return new UnityContainer();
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
        /// Makes ServiceLocator.Current resolve from the container.
        /// </summary>
        protected virtual void ConfigureServiceLocator()
        {
            IServiceLocator serviceLocator = Container.Resolve<IServiceLocator>();
            ServiceLocator.SetLocatorProvider(() => serviceLocator);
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
        /// Registers the behaviors that every region gets.
        /// </summary>
        protected virtual void ConfigureDefaultRegionBehaviors()
        {
            IRegionBehaviorFactory factory = ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();
            factory.AddIfMissing(RegionActiveAwareBehavior.BehaviorKey, typeof(RegionActiveAwareBehavior));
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

        /// <summary>
        /// Initializes the modules of the catalog through the module manager.
        /// </summary>
        protected virtual void InitializeModules()
        {
            Container.Resolve<IModuleManager>().Run();
        }
    }
}
