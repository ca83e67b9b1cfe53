using System;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	public static partial class DialogHelper
	{
		/// <summary>
		/// Prints a web view's frame through the print panel, as a sheet over the window (or on its own
		/// without one).
		/// </summary>
		public static void ShowPrintWebViewPanel(NSView frameView, NSWindow window)
		{
			var operation = NSPrintOperation.FromView(frameView);
			if (window == null)
				operation.RunOperation();
			else
				operation.RunOperationModal(window, null, null, IntPtr.Zero);
		}
	}
}
