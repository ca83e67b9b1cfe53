/*
 * Declares a notification service: callers add and remove UserNotificationDelegate observers, post
 * notifications, and show status tooltips with an image.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUserNotificationService : IService
    {
        void AddObserver(UserNotificationDelegate notificationDelegate);

        void Post(Core.IUserNotification notification);

        void RemoveObserver(UserNotificationDelegate notificationDelegate);

        void ShowStatusToolTip(string title, string message, Daldevel.Drawing.Image image);
    }

    /// <summary>
    /// Signature that registered observers must match.
    /// </summary>
    public delegate void UserNotificationDelegate(Core.IUserNotification notification);
}
