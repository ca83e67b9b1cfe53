using System.Windows.Forms;
using AppKit;

namespace Client
{
	/// <summary>
	/// Runs view controllers as dialogs.
	/// </summary>
	public static class DialogHelper
	{
		public static DialogResult RunSheetForController(BaseViewController controller)
		{
			return RunSheetForController(controller, NSApplication.SharedApplication.KeyWindow);
		}

		/// <summary>
		/// Shows the controller in a dialog over the parent window and waits until a button closes
		/// it; the answer is the button that did.
		/// </summary>
		public static DialogResult RunSheetForController(BaseViewController controller, NSWindow parent)
		{
			using (var host = new DialogHost(controller))
			{
				if (parent != null)
				{
					NSApplication.SharedApplication.BeginSheet(host.Window, parent);
				}
				NSApplication.SharedApplication.RunModalForWindow(host.Window);
				if (parent != null)
				{
					NSApplication.SharedApplication.EndSheet(host.Window);
				}
				controller.DialogHost = null;
				return host.Result;
			}
		}
	}
}
