// The Linux program's user notifications (the macOS program's are NotificationCenterService, over the notification
// center): each notice goes to the observers that the views add.
using System.Collections.Generic;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The user notifications: each notice (a status tooltip among them) goes to the observers added. The tray
    /// notifier's tooltips are such notices, as in the macOS program.
    /// </summary>
    public class UserNotificationService : IUserNotificationService, ITrayNotifierService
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

        public void ShowStatusToolTip(string title, string message, Daldevel.Drawing.Image image, bool isCredentials)
            => ShowStatusToolTip(title, message, image);

        public void NotifyTrial()
            => ShowStatusToolTip(ApplicationManager.Descriptor.ApplicationName, MsgResources.NotiticationUsingTrialVersion, ImageResources.GetSvgLargeImage(SvgNames.ApplicationRDM));
    }
}
