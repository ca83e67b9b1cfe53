using Daldevel.RemoteDesktopManager.Business;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Message boxes under the names the menu code calls them by; GlobalManager shows them as alerts.
	/// </summary>
	internal static class MessageBoxUtils
	{
		public static void Show(string message)
		{
			GlobalManager.ShowInformation(message);
		}

		/// <summary>
		/// A message with a caption: the caption becomes the alert's informative text.
		/// </summary>
		public static void Show(string message, string caption, NSWindow owner)
		{
			if (owner != null)
				GlobalManager.ShowInformation(message, owner);
			else
				GlobalManager.ShowMessage(message, caption);
		}

		/// <summary>
		/// Why an entry cannot be saved.
		/// </summary>
		public static void Show(CanSaveResult canSaveResult)
		{
			GlobalManager.ValidateCanSave(canSaveResult);
		}

		/// <summary>
		/// A question with up to three buttons, answered Yes, No or Cancel in button order.
		/// </summary>
		public static DialogResult Show(Core.Graphics.IImage symbol, string text, string button1Text, string button2Text, string button3Text, string informativeText)
		{
			return GlobalManager.ShowInformation(symbol, text, button1Text, button2Text, button3Text, informativeText);
		}
	}
}
