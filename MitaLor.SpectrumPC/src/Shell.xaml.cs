/*
 * Main window that sets WPF focus defaults, loads a lighter resource set on weak graphics hardware
 * or pre-Vista systems, applies an Office theme and hooks its window procedure. On
 * WM_MOUSEACTIVATE the hook hit-tests the mouse position, and a click on the main menu or any
 * toolbar does not activate the window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Prism.Regions;
using ActiproSoftware.Windows.Themes;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using System.ComponentModel.Composition;

namespace MitaLor.SpectrumPC
{
	/// <summary>
	/// Interaction logic for Shell.xaml
	/// </summary>
	/// 
	[Export]
	public partial class Shell : Window
	{
		/// <summary>
		/// Cleared before each hit test and set by the callback when a main menu or toolbar visual
		/// is hit.
		/// </summary>
		private bool _mainMenuOrToolBarClicked;

		public Shell()
		{
			this.InitializeComponent();
            // Process-wide: menu mode does not take Win32 focus, and focus is not restored when a
            // window is reactivated.
            HwndSource.DefaultAcquireHwndFocusInMenuMode = false;
            Keyboard.DefaultRestoreFocusMode = RestoreFocusMode.None;

            // The tier sits in the high word of Tier, so the shift yields 0, 1 or 2.
            int renderingTier = RenderCapability.Tier >> 16;
            bool isVistaOrLater = Environment.OSVersion.Version.Major >= 6;
            if (renderingTier < 2 || !isVistaOrLater)
            {
                ResourceDictionary dictionary = new ResourceDictionary();
                dictionary.Source = new Uri("pack://application:,,,/VALRADOR.SpectrumPC.Infrastructure;Component/Resources/LowEndSystems.xaml");
                Application.Current.Resources.MergedDictionaries.Add(dictionary);
            }

            ThemeCatalogRegistrarBase<ThemesOfficeThemeCatalog>.Register();
            ThemeManager.AreNativeThemesEnabled = true;
            ThemeManager.CurrentTheme = ThemeName.Office2010Black.ToString();
		}

        private void MenuRegionPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Cancels focus moving into the menu region unless this window is the active one.
            if (Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive) != this)
                e.Handled = true;
        }
        

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
			HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
			// The HWND exists only from this point on, so the hook cannot be added in the
			// constructor.
			source.AddHook(FilterMessage);
		}

		private IntPtr FilterMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			switch (msg)
			{
				case NativeMethods.WM_MOUSEACTIVATE:
					if (ClickedMainMenuOrToolBarItem())
					{
						handled = true;
						// Windows skips activation but still delivers the click, so the menu or
						// toolbar still reacts to it.
						return new IntPtr(NativeMethods.MA_NOACTIVATE);
					}
					break;

				default:
					break;
			}
			return IntPtr.Zero;
		}

		private bool ClickedMainMenuOrToolBarItem()
		{
			_mainMenuOrToolBarClicked = false;
			Point point = Mouse.GetPosition(this);
			VisualTreeHelper.HitTest(this, null, new HitTestResultCallback(HitTestCallback), new PointHitTestParameters(point));
			return _mainMenuOrToolBarClicked;
		}

		/// <summary>
		/// Stops at the first hit that has a main menu or toolbar above it, otherwise keeps testing
		/// lower visuals.
		/// </summary>
		private HitTestResultBehavior HitTestCallback(HitTestResult result)
		{
			DependencyObject visualHit = result.VisualHit;
			System.Windows.Controls.Menu parent = GetVisualParent<System.Windows.Controls.Menu>(visualHit);
			if (parent != null && parent.IsMainMenu)
			{
				_mainMenuOrToolBarClicked = true;
				return HitTestResultBehavior.Stop;
			}
			ToolBar bar = GetVisualParent<ToolBar>(visualHit);
			if (bar != null)
			{
				_mainMenuOrToolBarClicked = true;
				return HitTestResultBehavior.Stop;
			}
			return HitTestResultBehavior.Continue;
		}

		/// <summary>
		/// Starts with the object itself and returns null if nothing up the tree is a T or the
		/// object is not a DependencyObject.
		/// </summary>
		public T GetVisualParent<T>(object childObject) where T : Visual
		{
			DependencyObject child = childObject as DependencyObject;
			while ((child != null) && !(child is T))
			{
				child = VisualTreeHelper.GetParent(child);
			}
			return (T)child;
		}


	}
}
