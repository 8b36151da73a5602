using System.Linq;

using VALRADOR.Windows.MVVM;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
	/// <summary>
	/// Holds the top-level menus of the main menu; other modules add their entries under a
	/// top-level menu by its text.
	/// </summary>
	public class MainMenuService : IMenuService
	{
		private readonly MenuItemNodeCollection topLevelMenus = new MenuItemNodeCollection ();

		/// <summary>
		/// Adds a top-level menu after those already added.
		/// </summary>
		public void AddTopLevelMenu (MenuItemNode node)
		{
			topLevelMenus.Add (node);
		}

		/// <summary>
		/// The top-level menus, shown as the main menu by the template for MenuItemNodeCollection
		/// in Menu.xaml.
		/// </summary>
		public MenuItemNodeCollection GetMenuRoot ()
		{
			return topLevelMenus;
		}

		/// <summary>
		/// Adds the node to the top-level menu whose Text is the node's ParentHeader, e.g. "_Tools";
		/// throws InvalidOperationException if there is none.
		/// </summary>
		public void RegisterMenu (MenuItemNode node)
		{
			topLevelMenus.First (x => x.Text == node.ParentHeader).Items.Add (node);
		}
	}
}
