/*
 * Prism module whose initialization registers the dialog service and the About dialog in the
 * shared Unity container.
 */
using System.ComponentModel.Composition;
using System.Windows;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Prism.Regions;
using ActiproSoftware.Windows.Themes;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Unity;
using Unity.Lifetime;
using VALRADOR.Windows.MVVM;
using MitaLor.SpectrumPC.Infrastructure.Controls;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Views;

namespace MitaLor.SpectrumPC
{
	public class SpectrumPCModule : IModule
	{
		private IUnityContainer container;
		private IRegionManager regionManager;

		public SpectrumPCModule(IUnityContainer container, IModuleManager manager, IRegionManager regionManager)
		{
			this.container = container;
			this.regionManager = regionManager;
		}

		public void Initialize()
		{
            // Transient lifetimes give each resolve of these interfaces a new instance, so every
            // request for the About dialog builds a fresh window.
            container.RegisterType<IDialogService, ModalDialogService>(new TransientLifetimeManager() );
            container.RegisterType<IAboutDialog, About>(new TransientLifetimeManager());

		}
	}
}
