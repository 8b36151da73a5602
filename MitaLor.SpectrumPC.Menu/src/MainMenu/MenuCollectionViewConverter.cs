/*
 * Turns a menu node collection into a view that groups items by their Group property and sorts
 * them by Group, then SortIndex, for binding to menu items.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using VALRADOR.Windows.MVVM;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
	[ValueConversion(typeof(MenuItemNodeCollection), typeof(System.Collections.IEnumerable))]
	public class MenuCollectionViewConverter : IValueConverter
	{
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only IEnumerable targets are handled, and any other target type throws.
			if (targetType != typeof (System.Collections.IEnumerable))
				throw new NotImplementedException ();
			return new CollectionViewSource() { Source = value as System.Collections.IEnumerable,
							GroupDescriptions = {new PropertyGroupDescription("Group")},
							SortDescriptions = {
								new System.ComponentModel.SortDescription("Group", System.ComponentModel.ListSortDirection.Ascending),
								new System.ComponentModel.SortDescription("SortIndex", System.ComponentModel.ListSortDirection.Ascending)
								} }.View;
		}
		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Accepts only a value whose exact runtime type is CollectionViewSource, and returns
			// its Source.
			if (value.GetType() != typeof(CollectionViewSource))
				throw new NotImplementedException ();
			return (value as CollectionViewSource).Source;
		}
	}
}
