/*
 * A window that lists the file errors collected during an open, one row per message.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MitaLor.SpectrumPC.Infrastructure.Events;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
	/// <summary>
	/// Interaction logic for FileNotificationView.xaml
	/// </summary>
	public partial class FileNotificationView : Window
	{
		public IEnumerable<FileNoticationMessage> FileNotifications { get; private set; }

		public FileNotificationView (IEnumerable<FileNoticationMessage> messages)
		{
			FileNotifications = messages;
			InitializeComponent ();
			// data is created by InitializeComponent, so its source can be set only after that
			// call.
			data.ItemsSource = messages;
		}
	}
}
