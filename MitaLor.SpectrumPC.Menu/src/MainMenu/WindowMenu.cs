/*
 * Tracks the active docked view in static state and exposes float, dock and close commands that
 * act on it. WindowMenu is the IWindowMenu instance that sets this state, so all instances share
 * one active window. Each command is enabled only for a DockingViewBase, and otherwise defers to
 * the view's own commands or to its docking window.
 */
using Microsoft.Practices.Prism.Commands;

using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Infrastructure.Views;

namespace MitaLor.SpectrumPC.Menu.MainMenu
{
	internal static class WindowCommands
	{
		private static object activeWindow;

		public static object ActiveWindow
		{
			get
			{
				return activeWindow;
			}
			set
			{
				activeWindow = value;
				// Each command's enabled state depends on the active window, so the menu items are
				// told to re-query after every change.
				CloseCommand.RaiseCanExecuteChanged();
				FloatCommand.RaiseCanExecuteChanged();
				DockCommand.RaiseCanExecuteChanged();
			}
		}
		public static DelegateCommand FloatCommand { get; private set; }
		public static DelegateCommand DockCommand { get; private set; }
		public static DelegateCommand CloseCommand { get; private set; }

		static WindowCommands ()
		{
			FloatCommand = new DelegateCommand (Float, CanFloat);
			DockCommand = new DelegateCommand (Dock, CanDock);
			CloseCommand = new DelegateCommand (Close, CanClose);
		}

		private static bool CanFloat ()
		{
			if (activeWindow == null)
				return false;
			var view = activeWindow as DockingViewBase;
			if (view == null)
				return false;
			// Mirrors the view's own Float command, so the menu enables float exactly when the
			// view would.
			return view.Float.CanExecute ();
		}
		private static bool CanDock ()
		{
			if (activeWindow == null)
				return false;
			var view = activeWindow as DockingViewBase;
			if (view == null)
				return false;
			return view.Dock.CanExecute ();
		}
		private static bool CanClose ()
		{
			if (activeWindow == null)
				return false;
			var view = activeWindow as DockingViewBase;
			if (view == null)
				return false;
			// A view not yet in a docking window cannot close; a null CanClose leaves it to the dock
			// site, which allows it.
			return view.DockingWindow != null && view.DockingWindow.CanClose != false;
		}

		/// <summary>
		/// The cast assumes a DockingViewBase, which CanFloat checks before the menu enables the
		/// item.
		/// </summary>
		private static void Float ()
		{
			(ActiveWindow as DockingViewBase).Float.Execute ();
		}
		private static void Dock ()
		{
			(ActiveWindow as DockingViewBase).Dock.Execute ();
		}
		private static void Close ()
		{
			(ActiveWindow as DockingViewBase).DockingWindow.Close ();
		}
	}

	public class WindowMenu : IWindowMenu
	{
		public WindowMenu ()
		{
		}

		public object ActiveWindow
		{
			get
			{
				return WindowCommands.ActiveWindow;
			}
			set
			{
				WindowCommands.ActiveWindow = value;
			}
		}
	}
}
