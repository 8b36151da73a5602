/*
 * Exposes the static commands and the shared filter list of FileCommands through an IFileMenu
 * instance, so every FileMenu instance works on the same commands and the same list.
 */
using System.Collections.Generic;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;

using MitaLor.SpectrumPC.Infrastructure.Interfaces;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
	public class FileMenu : IFileMenu
	{
		public CompositeCommand SaveCommand
		{
			get
			{
				return FileCommands.SaveCommand;
			}
		}
		public CompositeCommand ExportCommand
		{
			get
			{
				return FileCommands.ExportCommand;
			}
		}
		public CompositeCommand PrintCommand
		{
			get
			{
				return FileCommands.PrintCommand;
			}
		}

		public ICommand OpenFile { get; private set; }

		public FileMenu ()
		{
			OpenFile = new DelegateCommand(OpenFileCommand);
		}
		public void RegisterFileExtension (FileExtensionFilter extension)
		{
			// Duplicates are not checked, so a filter added twice appears twice in the open
			// dialog. Remove drops only the first equal entry.
			FileCommands.FileTypes.Add (extension);
		}
		public void DeregisterFileExtension (FileExtensionFilter extension)
		{
			FileCommands.FileTypes.Remove (extension);
		}
		private void OpenFileCommand ()
		{
			FileCommands.OpenFileCommand.Execute ();
		}
	}
}
