using System.Windows.Forms;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Message boxes of the views, over the application's alerts (DialogHelper); true when the user answers OK.
    /// </summary>
    public static class AppKitMessageBox
    {
        public static bool Confirm(string message)
        {
            return DialogHelper.ShowConfirmationMessage(message) == DialogResult.OK;
        }

        public static bool Show(string message)
        {
            return DialogHelper.ShowMessage(message) == DialogResult.OK;
        }
    }
}
