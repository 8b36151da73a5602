/*
 * Gives menus one shared GroupStyle whose header template is read from application resources when
 * the class is first used, so those resources must be merged by then.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
	public static class MenuGroupStyleSelectorProxy
	{
		public static GroupStyleSelector MenuGroupStyleSelector { get; private set; }

		static MenuGroupStyleSelectorProxy ()
		{
			MenuGroupStyleSelector = SelectGroupStyle;
			Style = new GroupStyle () { HeaderTemplate = (DataTemplate) Application.Current.Resources["GroupHeaderTemplate"] };
		}

		private static GroupStyle Style { get; set; }
		/// <summary>
		/// Returns the same style for every group and every nesting level.
		/// </summary>
		public static GroupStyle SelectGroupStyle(CollectionViewGroup grp, int level)
		{
		    return Style;
		}
	}
}
