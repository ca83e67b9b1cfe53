// The Linux program's user notifications (the macOS program's are NotificationCenterService, over the notification
// center): each notice goes to the observers that the views add.
using System.Collections.Generic;
using Core;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The user notifications: each notice (a status tooltip among them) goes to the observers added.
    /// </summary>
    public class UserNotificationService : IUserNotificationService
    {
        private readonly List<UserNotificationDelegate> observers = new List<UserNotificationDelegate>();

        public string ServiceName => "UserNotificationService";

        public void AddObserver(UserNotificationDelegate notificationDelegate) => observers.Add(notificationDelegate);

        public void RemoveObserver(UserNotificationDelegate notificationDelegate) => observers.Remove(notificationDelegate);

        public void Post(IUserNotification notification)
        {
            foreach (var observer in observers.ToArray())
                observer(notification);
        }

        public void ShowStatusToolTip(string title, string message, Daldevel.Drawing.Image image)
            => Post(new SimpleUserNotification { Title = title, Message = message, Image = image });
    }
}
