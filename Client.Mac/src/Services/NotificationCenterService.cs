using System.Collections.Generic;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The macOS user notifications: each notice goes to the observers (the toolbar's activity view) and to the
    /// notification center. The tray notifier's tooltips are such notices; the application has no tray balloon.
    /// </summary>
    public class NotificationCenterService : IUserNotificationService, ITrayNotifierService
    {
        private readonly List<UserNotificationDelegate> observers = new List<UserNotificationDelegate>();

        public string ServiceName => "NotificationCenterService";

        public void AddObserver(UserNotificationDelegate notificationDelegate) => observers.Add(notificationDelegate);

        public void RemoveObserver(UserNotificationDelegate notificationDelegate) => observers.Remove(notificationDelegate);

        public void Post(IUserNotification notification)
        {
            foreach (var observer in observers.ToArray())
                observer(notification);

            NSUserNotificationCenter.DefaultUserNotificationCenter.DeliverNotification(new NSUserNotification { Title = notification.Title, InformativeText = notification.Message });
        }

        public void ShowStatusToolTip(string title, string message, Daldevel.Drawing.Image image)
            => Post(new SimpleUserNotification { Title = title, Message = message, Image = image });

        public void ShowStatusToolTip(string title, string message, Daldevel.Drawing.Image image, bool isCredentials)
            => ShowStatusToolTip(title, message, image);

        public void NotifyTrial()
            => ShowStatusToolTip(ApplicationManager.Descriptor.ApplicationName, MsgResources.NotiticationUsingTrialVersion, ImageResources.GetSvgLargeImage(SvgNames.ApplicationRDM));
    }
}
