namespace VALRADOR.Windows.MVVM
{
    /// <summary>
    /// Lets a module add its own items to the main menu.
    /// </summary>
    public interface IMenuService
    {
        /// <summary>
        /// Adds the node under the top-level menu whose Text equals the node's ParentHeader.
        /// </summary>
        void RegisterMenu(MenuItemNode node);
    }
}
