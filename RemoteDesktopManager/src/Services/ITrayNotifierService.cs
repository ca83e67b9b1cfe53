/*
 * Declares tray notifications: a trial notice and a status tooltip with title, message, image and
 * a credentials flag.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface ITrayNotifierService : IService
    {
        void NotifyTrial();

        void ShowStatusToolTip(string title, string message, Daldevel.Drawing.Image image, bool isCredentials = false);
    }
}
