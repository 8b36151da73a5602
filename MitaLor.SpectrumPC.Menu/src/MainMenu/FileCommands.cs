/*
 * Holds the application-wide File and Help menu commands as static members, created once in the
 * static constructor. Open and quick start pass file paths to other modules by publishing a
 * FileOpenEvent through the event aggregator, and open then reports any errors that subscribers
 * recorded. Exit publishes ApplicationExitEvent first so that subscribers can veto shutdown. About
 * shows the dialog resolved from the service locator. FileTypes is the shared list from which the
 * open dialog's filter is rebuilt at each open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using CommonServiceLocator;

using VALRADOR.Windows.MVVM;

using MitaLor.SpectrumPC.Infrastructure;
using MitaLor.SpectrumPC.Infrastructure.Events;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
	internal static class FileCommands
	{
		public static DelegateCommand OpenFileCommand { get; private set; }
		public static CompositeCommand SaveCommand { get; private set; }
		public static CompositeCommand ExportCommand { get; private set; }
		public static CompositeCommand PrintCommand { get; private set; }
		public static DelegateCommand ExitApplicationCommand { get; private set; }
		public static DelegateCommand AboutCommand { get; private set; }
		public static DelegateCommand QuickStartCommand { get; private set; }

		/// <summary>
		/// Read afresh on every OpenFile call, so extensions registered or removed take effect at
		/// the next open.
		/// </summary>
		public static List<FileExtensionFilter> FileTypes { get; set; }

		static FileCommands ()
		{
			FileTypes = new List<FileExtensionFilter> ();
			// The true flag makes each composite consider only those registered child commands
			// that are currently active.
			ExportCommand    = new CompositeCommand (true);
			PrintCommand     = new CompositeCommand (true);
			SaveCommand      = new CompositeCommand (true);
			OpenFileCommand        = new DelegateCommand (OpenFile);
			ExitApplicationCommand = new DelegateCommand (ExitApplication);
			QuickStartCommand = new DelegateCommand (QuickStart);
			AboutCommand           = new DelegateCommand (About);
		}

		private static void QuickStart ()
		{
			string basePath = Path.GetDirectoryName (Assembly.GetExecutingAssembly ().Location);
			// The guide ships in the help folder beside the program; it is opened through the same
			// event as any user file.
			string quickStartPath = Path.GetFullPath (Path.Combine (basePath, "help", "quickstart guide.html"));

			var ea = ServiceLocator.Current.GetService (typeof (IEventAggregator)) as IEventAggregator;
			ea.GetEvent<FileOpenEvent> ().Publish (new FileOpenEventArgs ( new string[] { quickStartPath } ));
		}

		private static void About ()
		{
			var dialog = ServiceLocator.Current.GetInstance<IAboutDialog> ();
			dialog.Owner = Application.Current.MainWindow;
			dialog.ShowDialog ();
		}

		private static void OpenFile ()
		{
			// create the filter array
			IEnumerable<string> aggregateTypeStrings = FileTypes.SelectMany (x => x.Extensions).Select (x => "*" + x);
			// With one entry named A listing .x and .y, the filter becomes All
			// Types|*.x;*.y|A|*.x;*.y. The first pair combines every extension, and then each
			// entry gets its own pair.
			IEnumerable<string> types = FileTypes.Select (x => x.Name + "|" + string.Join (";", x.Extensions.Select (y => "*" + y)));
			string filter = string.Format ("All Types|{0}|{1}", string.Join (";", aggregateTypeStrings), string.Join ("|", types));

			var dialogs = ServiceLocator.Current.GetInstance<IDialogService> ();

			string[] filenames = dialogs.OpenFileDialogMulti (filter);
			// An empty array or an empty first name is taken as no selection, and nothing is
			// published.
			if (filenames.Length == 0 || filenames[0] == string.Empty)
				return;

			var ea = ServiceLocator.Current.GetService (typeof (IEventAggregator)) as IEventAggregator;
			var args = new FileOpenEventArgs (filenames);
			ea.GetEvent<FileOpenEvent>().Publish (args);

			// Errors is read right after Publish, so it holds only what subscribers added while
			// handling the event.
			if (args.Errors.Any ())
			{
				// A single failure gets a message box naming the file, and several failures are
				// listed together in a FileNotificationView.
				if (args.Errors.Count () == 1)
				{
					var error = args.Errors.First ();
					var messageBoxText = string.Format ("There was a problem opening the file \"{0}\":\n\n{1}", Path.GetFileName (error.File), error.Error);
					dialogs.ShowException (messageBoxText, DialogImage.Error);
				}
				else
				{
					var dlg = new FileNotificationView (args.Errors);
					dlg.ShowDialog ();
				}
			}
		}
		private static void ExitApplication ()
		{
			var ea = ServiceLocator.Current.GetService (typeof (IEventAggregator)) as IEventAggregator;
			var args = new ApplicationExitEventArgs ();
			ea.GetEvent<ApplicationExitEvent>().Publish (args);
			// If any subscriber sets Cancel, the application keeps running.
			if (args.Cancel == false)
				Application.Current.Shutdown ();
		}
	}
}
