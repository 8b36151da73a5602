/*
 * Provides a style selector that gives separators and menu item nodes their styles from
 * application resources, which are looked up once when the class is first used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using VALRADOR.Windows.MVVM;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
	public static class MenuItemContainerStyleSelectorProxy
	{
	    private class MenuItemStyleSelector : StyleSelector
	    {
	        public override Style SelectStyle(object item, DependencyObject container)
	        {
				// Separators are tested first, so an item passing both checks gets the separator
				// style. Anything else gets null and keeps its default style.
				if (item is MenuSeparator)
					return MenuItemContainerStyleSelectorProxy.menuSeparatorStyle;
				if (item is MenuItemNode)
	            	return MenuItemContainerStyleSelectorProxy.menuItemStyle;
	            return null;
	        }
	    }

	    private static Style menuItemStyle;
		private static Style menuSeparatorStyle;

		public static StyleSelector ItemContainerStyleSelector { get; private set; }

		static MenuItemContainerStyleSelectorProxy ()
		{
			ItemContainerStyleSelector = new MenuItemStyleSelector ();
			menuItemStyle = (Style)Application.Current.Resources["MenuItemStyle"];
			menuSeparatorStyle = (Style)Application.Current.Resources["separatorStyle"];
		}
	}
}
