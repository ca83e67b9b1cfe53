using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Static facade over TrayNotifierService for tray balloon messages.
    /// </summary>
    internal static class TrayNotifierManager
    {
        /// <summary>
        /// Readies the tray notices once the first data source is loaded: a trial is announced then.
        /// </summary>
        internal static void Initialize()
        {
            if (RegistrationManager.IsTrial)
            {
                NotifyTrial();
            }
        }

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

        /// <summary>The icon given by its SVG name (SvgNames), in the small size.</summary>
        internal static void ShowStatusToolTip(string title, string message, string svgName, bool isCredentials = false)
        {
            ShowStatusToolTip(title, message, ImageResources.GetSvgSmallImage(svgName), isCredentials);
        }
    }
}
