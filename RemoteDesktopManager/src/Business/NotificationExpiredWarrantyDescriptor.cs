/*
 * Builds warranty notices from the warranty date in an entry's meta information. Process skips
 * entries without meta information and does not visit child entries. It uses the entry's
 * IsExpiredWarranty for the error case and IsExpiring for the warning, whose window comes from a
 * user option in days. GetExpirationDays supplies the day count shown on the warning.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NotificationExpiredWarrantyDescriptor : NotificationInfoDescriptor
    {
        public NotificationExpiredWarrantyDescriptor() : base("ExpiredWarranty") { }

        /// <summary>
        /// Days left, rounded up, with -1 for a missing entry, missing meta information or missing
        /// warranty date. A warranty that ended between one and two days ago also yields -1.
        /// </summary>
        public static int GetExpirationDays(Connection connection)
        {
            if (connection is null)
            {
                return -1;
            }

            if (!connection.HasMetaInformation)
            {
                return -1;
            }

            if (!connection.MetaInformation.Warranty.HasValue)
            {
                return -1;
            }

            double delta = (connection.MetaInformation.Warranty.Value - DateTime.Now).TotalDays;
            return (int)Math.Ceiling(delta);
        }

        public static bool IsExpiring(Connection connection)
        {
            if (connection is null)
            {
                return false;
            }

            if (!connection.HasMetaInformation)
            {
                return false;
            }

            if (!connection.MetaInformation.Warranty.HasValue)
            {
                return false;
            }

            // A window below 1 turns the warning off.
            if (OptionManager.Options.NotificationExpiringWarrantyDays < 1)
            {
                return false;
            }

            int delta = GetExpirationDays(connection);
            // With the option at 60, a warranty ending in 60 days warns and one ending in 61 does
            // not. Counts of 0 and below never warn here.
            return delta > 0 && delta <= OptionManager.Options.NotificationExpiringWarrantyDays;
        }

        protected override void Process(Connection[] connections, ConnectionDataSourceDestination destination, List<NotificationInfo> result)
        {
            foreach (var conn in connections)
            {
                // Checking meta information here lets the later read of MetaInformation.Warranty
                // go without a guard.
                if (conn is null || !conn.HasMetaInformation)
                {
                    continue;
                }

                NotificationInfo ni = null;

                if (conn.IsExpiredWarranty)
                {
                    ni = CreateNotificationInfo(MsgResources.NotiticationExpiredWarranty, NotificationInfoType.Expiration, NotificationInfoLevel.Error, SvgNames.Hardware);
                }
                else if (NotificationExpiredWarrantyDescriptor.IsExpiring(conn))
                {
                    ni = CreateNotificationInfo(MsgResources.NotiticationExpiringWarranty, NotificationInfoType.Expiration, NotificationInfoLevel.Warning, SvgNames.Hardware);
                    ni.Days = NotificationExpiredWarrantyDescriptor.GetExpirationDays(conn);
                }

                if (ni != null)
                {
                    ni.Date = conn.MetaInformation.Warranty;
                    ni.Connection = conn;
                    ni.SourceDestination = destination;
                    ni.SourceName = conn.GetNameFormatted();
                    result.Add(ni);
                }
            }
        }
    }
}
