using System.Collections.ObjectModel;

namespace VALRADOR.Windows.MVVM
{
    /// <summary>
    /// The entries of a menu; the menu follows additions made after it is shown.
    /// </summary>
    public class MenuItemNodeCollection : ObservableCollection<MenuItemNode>
    {
    }
}
