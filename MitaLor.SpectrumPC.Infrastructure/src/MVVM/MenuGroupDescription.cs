using System;

namespace VALRADOR.Windows.MVVM
{
    /// <summary>
    /// A named group of menu entries. Groups are shown in SortIndex order, each after a separator.
    /// </summary>
    public class MenuGroupDescription : IComparable
    {
        public string Name { get; set; }

        public int SortIndex { get; set; }

        /// <summary>
        /// Compares by SortIndex; the menu's sorted view needs this to order the groups.
        /// </summary>
        public int CompareTo(object obj)
        {
            MenuGroupDescription other = obj as MenuGroupDescription;
            if (other == null)
                return 1;
            return this.SortIndex.CompareTo(other.SortIndex);
        }
    }
}
