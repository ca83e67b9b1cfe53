using System.Windows.Forms;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The message boxes some pages read from Kernel (Kernel.MessageBox.Warning, Kernel.MsgBox): the front end's
	/// alerts, as static extension members since the core's Kernel cannot name them.
	/// </summary>
	internal static class KernelMessageBoxes
	{
		extension(Kernel)
		{
			public static KernelMessageBox MessageBox => KernelMessageBox.Instance;

			public static DialogResult MsgBox(string message, MessageBoxButtons buttons) => Managers.MessageBoxService.Show(message, buttons);

			/// <summary>
			/// A yes/no question; with doNotAskAgain the alert offers not to ask again.
			/// </summary>
			public static DialogResult MsgBox(string message, bool doNotAskAgain) => global::Client.MessageBox.Question(message, doNotAskAgain);
		}
	}

	internal sealed class KernelMessageBox
	{
		internal static readonly KernelMessageBox Instance = new KernelMessageBox();

		private KernelMessageBox()
		{
		}

		/// <summary>
		/// A warning alert, with its informative text under the message, over the given window when there is one.
		/// </summary>
		public DialogResult Warning(string message, string informativeText = null, NSWindow window = null)
		{
			if (window != null)
			{
				return global::Client.MessageBox.ShowWarningMessage(message, window);
			}

			return informativeText == null ? global::Client.MessageBox.ShowWarningMessage(message) : global::Client.MessageBox.ShowWarningMessage(message, informativeText);
		}
	}
}
