using System;
using System.Windows.Forms;
using Client;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.Utils
{
    /// <summary>
    /// Message boxes of the views, over the application's alerts (DialogHelper).
    /// </summary>
    public static class AppKitUtils
    {
        /// <summary>
        /// True when the user confirms (the alert's first button).
        /// </summary>
        public static bool ShowConfirmMessage(string message)
        {
            return DialogHelper.ShowConfirmationMessage(message) == DialogResult.OK;
        }

        public static void ShowMessage(string message)
        {
            DialogHelper.ShowMessage(message);
        }

        /// <summary>
        /// Runs the work the message announces, on the calling thread, before the caller goes on.
        /// </summary>
        public static void ShowMessageTaskDialog(string message, Action action)
        {
            action();
        }
    }
}
