using System.Windows.Input;
using System.Windows.Media;

namespace VALRADOR.Windows.MVVM
{
    /// <summary>
    /// One entry of the main menu: its text, command and child entries. Entries are grouped by
    /// Group and sorted by SortIndex within their group when the menu is shown.
    /// </summary>
    public class MenuItemNode
    {
        public MenuItemNode()
        {
            this.Items = new MenuItemNodeCollection();
        }

        /// <summary>
        /// Creates a node to be registered under the top-level menu with the text
        /// <paramref name="parentHeader"/>, e.g. "_File".
        /// </summary>
        public MenuItemNode(string parentHeader)
            : this()
        {
            this.ParentHeader = parentHeader;
        }

        /// <summary>
        /// Text of the top-level menu this node is registered under.
        /// </summary>
        public string ParentHeader { get; set; }

        /// <summary>
        /// Text shown in the menu; an underscore marks the access key.
        /// </summary>
        public string Text { get; set; }

        public ImageSource ImageSource { get; set; }

        /// <summary>
        /// Command run when the entry is clicked; null for an entry that only holds others.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// The group the entry belongs to; null entries come before every group.
        /// </summary>
        public MenuGroupDescription Group { get; set; }

        public int SortIndex { get; set; }

        /// <summary>
        /// The child entries.
        /// </summary>
        public MenuItemNodeCollection Items { get; }
    }

    /// <summary>
    /// A separator line between menu entries, placed like an entry by its Group and SortIndex.
    /// </summary>
    public class MenuSeparator : MenuItemNode
    {
    }
}
