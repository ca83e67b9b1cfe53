using System;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The alerts under the name UIService calls them by: each hands on to GlobalManager's alert of the same kind.
	/// </summary>
	internal static class Alert
	{
		public static DialogResult Question(string message, string defaultButtonText, string alternateButtonText) => GlobalManager.ShowAlert(message, defaultButtonText, alternateButtonText);

		/// <summary>
		/// True when the user chose Retry; defaultRetryButton makes Retry the first (default) button.
		/// </summary>
		public static bool RetryMessage(string message, bool defaultRetryButton = false) => GlobalManager.ShowRetryCancel(message, defaultRetryButton);

		public static void RDMOMessage(string message) => GlobalManager.ShowMessage(message);

		public static void RDMOExpiredSubscriptionMessage(string message) => GlobalManager.ShowMessageExpiredSubscription(message);

		public static DialogResult DBSchemaError(Exception ex) => GlobalManager.ShowSchemaError(ex);
	}
}
