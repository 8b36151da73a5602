namespace MitaLor.SpectrumPC
{
	/// <summary>
	/// Win32 window-message values used by the shell's message hook.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// Sent when the cursor is in an inactive window and the user presses a mouse button.
		/// </summary>
		public const int WM_MOUSEACTIVATE = 0x0021;

		/// <summary>
		/// Answer to WM_MOUSEACTIVATE: do not activate the window, do not discard the mouse message.
		/// </summary>
		public const int MA_NOACTIVATE = 3;
	}
}
