/*
 * Turns software renewal dates on entries into expired or expiring notices and walks legacy child
 * entries recursively. GetExpirationDays gives whole days left, rounded up, and uses -1 to mean no
 * date. IsExpiring compares that count with a user option that sets the warning window. Process
 * asks the entry's own IsExpiredSoftwareRenewal first, so an entry gets one notice at most.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NotificationExpiredSofwareRenewalDescriptor : NotificationInfoDescriptor
    {
        public NotificationExpiredSofwareRenewalDescriptor() : base("ExpiredSofwareRenewal") { }

        /// <summary>
        /// -1 also stands for a missing date, so it cannot be told apart from an expiration between
        /// one and two days ago: -1.5 rounds up to -1.
        /// </summary>
        public static int GetExpirationDays(Connection connection)
        {
            if (connection is null)
            {
                return -1;
            }

            if (!connection.HasDataEntry)
            {
                return -1;
            }

            if (!connection.DataEntry.SoftwareExpiration.HasValue)
            {
                return -1;
            }

            double delta = (connection.DataEntry.SoftwareExpiration.Value - DateTime.Now).TotalDays;
            return (int)Math.Ceiling(delta);
        }

        public static bool IsExpiring(Connection connection)
        {
            if (connection is null)
            {
                return false;
            }

            if (!connection.HasDataEntry)
            {
                return false;
            }

            if (!connection.DataEntry.SoftwareExpiration.HasValue)
            {
                return false;
            }

            // An option value below 1 turns the warning off entirely.
            if (OptionManager.Options.NotificationExpiringSoftwareRenewalDays < 1)
            {
                return false;
            }

            int delta = GetExpirationDays(connection);
            // The lower bound is strict, so a date less than a day past (rounded to 0), or -1,
            // never warns. With the option at 30, 30 days left warns and 31 does not.
            return delta > 0 && delta <= OptionManager.Options.NotificationExpiringSoftwareRenewalDays;
        }

        protected override void Process(Connection[] connections, ConnectionDataSourceDestination destination, List<NotificationInfo> result)
        {
            foreach (var conn in connections)
            {
                if (conn is null)
                {
                    continue;
                }

                NotificationInfo ni = null;

                if (conn.HasDataEntry && conn.IsExpiredSoftwareRenewal)
                {
                    ni = CreateNotificationInfo(MsgResources.NotiticationExpiredRenewal, NotificationInfoType.Expiration, NotificationInfoLevel.Error, SvgNames.Software);
                }
                else if (NotificationExpiredSofwareRenewalDescriptor.IsExpiring(conn))
                {
                    ni = CreateNotificationInfo(MsgResources.NotiticationExpiringSoftware, NotificationInfoType.Expiration, NotificationInfoLevel.Warning, SvgNames.Software);
                    ni.Days = NotificationExpiredSofwareRenewalDescriptor.GetExpirationDays(conn);
                }

                if (ni != null)
                {
                    // Both branches require a data entry, so DataEntry is set whenever ni is.
                    ni.Date = conn.DataEntry.SoftwareExpiration;
                    ni.Connection = conn;
                    ni.SourceDestination = destination;
                    ni.SourceName = conn.GetNameFormatted();
                    result.Add(ni);
                }

                // Legacy children are checked after their parent, so the parent's notice comes
                // first. Children of an entry without a data entry are visited as well.
                if (conn.HasChildrenLegacy)
                {
                    // Passes the same destination and result list down, so children's notices are
                    // appended to the same list.
                    this.Process(conn.Children, destination, result);
                }
            }
        }
    }
}
