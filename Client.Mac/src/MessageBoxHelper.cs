using System.Windows.Forms;
using AppKit;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Message boxes as the views call them, shown as alerts through DialogHelper. A question
	/// answers Yes, No or Cancel by the button pressed, in the order its buttons are given.
	/// </summary>
	public static class MessageBoxHelper
	{
		public static DialogResult Show(string message)
		{
			return DialogHelper.ShowMessage(message);
		}

		public static void Info(string message)
		{
			DialogHelper.ShowMessage(message);
		}

		public static void ShowInformation(string message)
		{
			DialogHelper.ShowMessage(message);
		}

		public static void Warning(string message)
		{
			DialogHelper.ShowMessage(message, NSAlertStyle.Warning);
		}

		public static DialogResult ShowWarning(string message, NSWindow owner = null)
		{
			return DialogHelper.ShowMessage(owner, message, NSAlertStyle.Warning);
		}

		public static bool ShowError(string message)
		{
			return DialogHelper.ShowErrorMessage(message);
		}

		public static DialogResult ShowMessage(string message, string informativeText, NSWindow owner)
		{
			return DialogHelper.ShowMessage(message, informativeText, owner);
		}

		/// <summary>
		/// Yes or No; the Return key answers Yes only when defaultYes is set, else No.
		/// </summary>
		public static DialogResult ShowQuestion(string message, bool defaultYes)
		{
			var alert = new NSAlert { AlertStyle = NSAlertStyle.Warning, MessageText = message ?? string.Empty };
			var yes = alert.AddButton(UIResources.butYes);
			var no = alert.AddButton(UIResources.butNo);
			if (!defaultYes)
			{
				yes.KeyEquivalent = string.Empty;
				no.KeyEquivalent = "\r";
			}

			return alert.RunModal() == (nint)NSAlertButtonReturn.First ? DialogResult.Yes : DialogResult.No;
		}

		/// <summary>
		/// The buttons answer Yes, No and Cancel in that order; a button without text is left out.
		/// </summary>
		public static DialogResult ShowCustomQuestion(NSWindow owner, string message, string yesText, string noText, string cancelText, string informativeText)
		{
			return DialogHelper.RunAlertForWindow(owner, NSAlertStyle.Warning, message, yesText, noText, cancelText, informativeText, null) switch
			{
				DialogResult.OK => DialogResult.Yes,
				DialogResult.Cancel => DialogResult.No,
				_ => DialogResult.Cancel,
			};
		}
	}

	/// <summary>
	/// The native error alert.
	/// </summary>
	public static class NativeMessageBox
	{
		public static bool ShowError(string message)
		{
			return DialogHelper.ShowErrorMessage(message);
		}
	}
}
