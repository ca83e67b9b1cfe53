using System.Windows.Forms;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The view refresh, window restore and message boxes UIService hands on to, over GlobalManager and DialogHelper.
	/// </summary>
	internal static partial class Program
	{
		public static void RefreshView() => GlobalManager.RefreshView();

		/// <summary>
		/// The labels keep their size on macOS (AppKit lays them out): nothing to reset.
		/// </summary>
		public static void ResetLabels()
		{
		}

		/// <summary>
		/// Brings the main window back (out of the Dock, maximized when asked) and in front; false when the form has no window.
		/// </summary>
		public static bool RestoreApplication(IMainForm mainForm, bool forceMaximize)
		{
			var window = (mainForm as NSWindowController)?.Window;
			if (window == null)
			{
				return false;
			}

			if (window.IsMiniaturized)
			{
				window.Deminiaturize(null);
			}

			if (forceMaximize && !window.IsZoomed)
			{
				window.Zoom(null);
			}

			NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
			window.MakeKeyAndOrderFront(null);
			return true;
		}

		public static void ShowAccessDenied(CanSaveResult result) => GlobalManager.ValidateCanSave(result);

		public static void ShowAsteriskMessage(string message, NSWindow window)
		{
			DialogHelper.ShowMessage(window, message);
		}

		public static bool ShowConfirmationMessage(string message, NSWindow window, bool defaultYesButton) => ShowConfirmationMessage(message, null, window, defaultYesButton);

		/// <summary>
		/// Yes or No; defaultYesButton makes Yes the first (default) button.
		/// </summary>
		public static bool ShowConfirmationMessage(string message, string informativeText, NSWindow window, bool defaultYesButton)
		{
			return defaultYesButton
				? DialogHelper.RunAlertForWindow(window, NSAlertStyle.Warning, message, UIResources.butYes, UIResources.butNo, informativeText) == DialogResult.OK
				: DialogHelper.RunAlertForWindow(window, NSAlertStyle.Warning, message, UIResources.butNo, UIResources.butYes, informativeText) == DialogResult.Cancel;
		}

		/// <summary>
		/// Yes = OK, No = Cancel, Yes to all = Continue (DialogHelper answers OK, Cancel and Abort for Yes, Yes to all and No).
		/// </summary>
		public static DialogResult ShowConfirmationMessageWithButtonYesAll(string message)
		{
			switch (DialogHelper.ShowConfirmationMessageWithButtonYesAll(message))
			{
				case DialogResult.OK:
					return DialogResult.OK;
				case DialogResult.Cancel:
					return DialogResult.Continue;
				default:
					return DialogResult.Cancel;
			}
		}
	}
}
