using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static facade over TrayNotifierService for tray balloon messages.
    /// </summary>
    internal static class TrayNotifierManager
    {
        internal static void NotifyTrial()
        {
            TrayNotifierService.NotifyTrial();
        }

        /// <summary>
        /// isCredentials defaults to false and is handed to the service unchanged.
        /// </summary>
        internal static void ShowStatusToolTip(string title, string message, Daldevel.Drawing.Image imageTrayIcon, bool isCredentials = false)
        {
            TrayNotifierService.ShowStatusToolTip(title, message, imageTrayIcon, isCredentials);
        }
    }
}
