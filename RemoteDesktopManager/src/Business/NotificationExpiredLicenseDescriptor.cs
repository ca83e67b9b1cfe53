/*
 * Reports expired and soon-expiring licenses of the data source, but only to administrators.
 * Refresh stores the engine it is given and scans the default engine's licenses. Each license's
 * own IsExpired and ExpiringSoon flags choose between an error and a warning. View later opens
 * license management for the notice's license ID through that stored engine, so it depends on
 * Refresh having run first.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NotificationExpiredLicenseDescriptor : NotificationInfoDescriptor
    {
        public NotificationExpiredLicenseDescriptor() : base("ExpiredLicense") { }

        /// <summary>
        /// Whole days left, rounded up, so 1.2 days gives 2. The result is null when the license or
        /// its end date is missing.
        /// </summary>
        public static int? GetExpirationDays(DataSourceLicense license)
        {
            if (license?.EndDate is null)
            {
                return null;
            }

            double delta = (license.EndDate.Value - DateTime.Now).TotalDays;
            return (int)Math.Ceiling(delta);
        }

        public override NotificationInfo[] Refresh(ConnectionEngine engine)
        {
            // Kept for View, which takes no engine parameter. It is set even when the caller is
            // not an administrator.
            this.CurrentEngine = engine;

            if (!this.CurrentEngine.Context.IsAdministrator)
            {
                return Array.Empty<NotificationInfo>();
            }

            var result = new List<NotificationInfo>();

            foreach (var license in this.CurrentEngine.DefaultEngine.Licenses)
            {
                NotificationInfo ni = null;

                if (license.IsExpired)
                {
                    ni = CreateNotificationInfo(MsgResources.NotificationExpiredLicense, NotificationInfoType.Expiration, NotificationInfoLevel.Error, SvgNames.RegisterVersion);
                }
                else if (license.ExpiringSoon)
                {
                    ni = CreateNotificationInfo(MsgResources.NotificationExpiringLicense, NotificationInfoType.Expiration, NotificationInfoLevel.Warning, SvgNames.RegisterVersion);
                    // A license with no end date gets 0 days here.
                    ni.Days = GetExpirationDays(license).GetValueOrDefault();
                }

                if (ni != null)
                {
                    ni.Date = license.EndDate;
                    ni.LicenseID = license.ID.ToString();
                    ni.SourceName = license.Serial;
                    result.Add(ni);
                }
            }

            return result.ToArray();
        }

        public override bool View(NotificationInfo notification)
        {
            ActionManager.ManageLicenses(true, notification.LicenseID, this.CurrentEngine);
            return true;
        }
    }
}
