/*
 * Prism bootstrapper on Unity that adds the application's modules to the catalog, maps the docking
 * site control to a region adapter, and resolves the exported Shell through the service locator as
 * the main window. Prism's base run sequence calls these overrides, so the container and the
 * region behavior factory exist before the adapter mapping and the shell are created.
 */
using System.Windows;
using ActiproSoftware.Windows.Prism.Regions;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.UnityExtensions;
using CommonServiceLocator;
using Unity;

namespace MitaLor.SpectrumPC
{
	public class SpectrumPCBootstrapper : UnityBootstrapper
	{
		private const string GREEN_PRODUCT_STRING = "OSCOR Green";

		protected override DependencyObject CreateShell()
		{
			return ServiceLocator.Current.GetInstance<Shell>();
		}

		protected override void InitializeShell()
		{
			base.InitializeShell();

			// The cast holds because CreateShell returns a Shell, which derives from Window.
			Application.Current.MainWindow = (Window)base.Shell;
			Application.Current.MainWindow.Show();
		}

		/// <summary>
		/// Configures the <see cref="IRegionAdapterMappings"/>.
		/// </summary>
		/// <returns>The <see cref="IRegionAdapterMappings"/> instance containing all the mappings.</returns>
		protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
		{
			RegionAdapterMappings regionAdapterMappings = base.ConfigureRegionAdapterMappings();

			IRegionBehaviorFactory factory = ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();

			// Lets regions be declared on a DockSite, which Prism's default mappings do not cover.
			regionAdapterMappings.RegisterMapping(typeof(ActiproSoftware.Windows.Controls.Docking.DockSite), new DockSiteRegionAdapter(factory));

			return regionAdapterMappings;
		}

		protected override void ConfigureModuleCatalog()
		{
			base.ConfigureModuleCatalog();

			ModuleCatalog catalog = (ModuleCatalog)this.ModuleCatalog;
			catalog.AddModule(typeof(SpectrumPCModule));
            catalog.AddModule(typeof(MitaLor.SpectrumPC.Menu.MenuModule));
            catalog.AddModule(typeof(MitaLor.SpectrumPC.Common.CommonModule));
            catalog.AddModule(typeof(MitaLor.SpectrumPC.SpecAn.SpecAnModule));
            catalog.AddModule(typeof(MitaLor.SpectrumPC.Signals.SignalsModule));
            catalog.AddModule(typeof(MitaLor.SpectrumPC.Waterfall.WaterfallModule));
            catalog.AddModule(typeof(MitaLor.SpectrumPC.Sites.SiteModule));

		}
		protected override void ConfigureContainer()
		{
			base.ConfigureContainer();
		}
	}
}
