/*
 * Reports a single notice while the product runs as a trial, carrying the remaining days and the
 * expiration date, and returns null otherwise. CanIgnore is true. Viewing the notice passes the
 * engine stored by the last Refresh to ActionManager.RegisterVersion, so Refresh must run before
 * View.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NotificationTrialDescriptor : NotificationInfoDescriptor
    {
        public override bool CanIgnore
        {
            get {
                return true;
            }
        }

        public NotificationTrialDescriptor() : base("Trial", null, null)
        {
        }

        public override NotificationInfo[] Refresh(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine)
        {
            NotificationInfo[] array;
            this.CurrentEngine = engine;
            if (RegistrationManager.IsTrial)
            {
                // The level is Information, so NotificationInfo.StateSmallImage shows the red
                // Expired icon for this entry.
                NotificationInfo notificationInfo = this.CreateNotificationInfo(MsgResources.NotiticationUsingTrialVersion, NotificationInfoType.Trial, NotificationInfoLevel.Information, SvgNames.ApplicationRDM);
                notificationInfo.Days = RegistrationManager.TrialRemainingDays;
                notificationInfo.Date = new DateTime?(RegistrationManager.TrialExpiration);
                array = new NotificationInfo[] { notificationInfo };
            }
            else
            {
                array = null;
            }
            return array;
        }

        public override bool View(NotificationInfo notification)
        {
            ActionManager.RegisterVersion(this.CurrentEngine);
            return true;
        }
    }
}
