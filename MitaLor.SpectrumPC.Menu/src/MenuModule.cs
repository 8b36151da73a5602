/*
 * A Prism module that merges the menu resource dictionary into the application and registers the
 * menu services as container singletons. It then builds the File, Tool, Window and Help top-level
 * menus from nodes defined in those resources and puts the resulting menu root into the shell's
 * MenuRegion.
 */
using System;
using System.Windows;

using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using Unity.Lifetime;

using VALRADOR.Windows.MVVM;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Menu.MainMenu;

namespace MitaLor.SpectrumPC.Menu
{
	public class MenuModule : IModule
	{
		private readonly IUnityContainer container;
		private readonly IRegionManager regionManager;

		public MenuModule (IUnityContainer container, IRegionManager regionManager)
		{
			this.container = container;
			this.regionManager = regionManager;
		}
		public void Initialize ()
		{
			var dict = new ResourceDictionary();
			dict.Source = new Uri("pack://application:,,,/VALRADOR.SpectrumPC.Menu;Component/Resources/Menu.xaml");
			// This merge must come before the resource lookups below and before the style selector
			// proxies first read their resources, since both come from this dictionary.
			Application.Current.Resources.MergedDictionaries.Add(dict);

			container.RegisterType<MainMenuService>(new ContainerControlledLifetimeManager());
			container.RegisterType<IMenuService, MainMenuService>();

			container.RegisterType<IFileMenu, FileMenu>(new ContainerControlledLifetimeManager());
			container.RegisterType<IWindowMenu, WindowMenu>(new ContainerControlledLifetimeManager());

			// Resolved by concrete type: the singleton lifetime is registered on MainMenuService
			// itself, so this is the same object that IMenuService gives.
			var mainService = container.Resolve<MainMenuService>();

			var fileMenuNodes = (MenuItemNode)Application.Current.Resources["FileMenu"];
			var toolMenuNodes = (MenuItemNode)Application.Current.Resources["ToolMenu"];
			var windowMenuNodes = (MenuItemNode)Application.Current.Resources["WindowMenu"];
			var helpMenuNodes = (MenuItemNode)Application.Current.Resources["HelpMenu"];

			// Top-level menus are added in this order. The resource entries are cast directly, so
			// a key that holds something other than a MenuItemNode throws InvalidCastException.
			mainService.AddTopLevelMenu (fileMenuNodes);
			mainService.AddTopLevelMenu (toolMenuNodes);
			mainService.AddTopLevelMenu (windowMenuNodes);
			mainService.AddTopLevelMenu (helpMenuNodes);

			var mainMenuNode = mainService.GetMenuRoot ();

			// The region indexer expects a region named MenuRegion to be registered already.
			regionManager.Regions["MenuRegion"].Add (mainMenuNode);
		}
	}
}
