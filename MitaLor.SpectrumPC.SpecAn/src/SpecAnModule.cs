/*
 * Prism module, loaded after SpectrumPCModule, that merges this assembly's view-mapping resources
 * into the application. It registers the trace and graph view models with Unity as new-per-resolve
 * types and registers the controller as a container singleton.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.Modularity;
using Unity;
using Unity.Lifetime;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.SpecAn.Controllers;
using MitaLor.SpectrumPC.SpecAn.Graph;

namespace MitaLor.SpectrumPC.SpecAn
{
    [ModuleDependency("SpectrumPCModule")]
    public class SpecAnModule : IModule
    {
        private IUnityContainer container;

        public SpecAnModule(IUnityContainer container)
        {
            this.container = container;
        }

        public void Initialize()
        {
            var viewMappings = new ResourceDictionary {Source = new Uri("pack://application:,,,/VALRADOR.SpectrumPC.SpecAn;Component/Resources/ViewMappings.xaml")};
            Application.Current.Resources.MergedDictionaries.Add(viewMappings);

            this.container.RegisterType<ITraceViewModel, TraceViewModel>();
            this.container.RegisterType<ITraceGraphViewModel, TraceGraphViewModel>();            

            this.container.RegisterType<ISpecAnController, SpecAnController>(new ContainerControlledLifetimeManager());

            // Resolving once here creates the singleton controller when the module loads rather
            // than on first use.
            this.container.Resolve<ISpecAnController>();
        }
    }
}
