/*
 * Turns credit card entries into expiration notices. GetExpirationDays reduces a connection to
 * whole days left, or null when it is not a credit card entry with an expiration date. IsExpired
 * and IsExpiring classify that count. Process takes a batch of connections and adds an error
 * notice for expired cards, or a warning with the day count for cards due within 90 days.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class NotificationExpiredCreditCardDescriptor : NotificationInfoDescriptor
    {
        public NotificationExpiredCreditCardDescriptor() : base("ExpiredCreditCard") { }

        /// <summary>
        /// Rounds up: 2.3 days left gives 3, and a date 12 hours past gives Ceiling(-0.5) = 0, not
        /// -1. Null means there is no date, so callers must treat it apart from 0.
        /// </summary>
        public static int? GetExpirationDays(Connection connection)
        {
            if (connection is null)
            {
                return null;
            }

            if (!connection.HasDataEntry)
            {
                return null;
            }

            if (connection.ConnectionType != ConnectionType.CreditCard)
            {
                return null;
            }

            var dataEntry = connection.DataEntry;

            if (!dataEntry.CreditCardExpirationDate.HasValue)
            {
                return null;
            }

            double delta = (dataEntry.CreditCardExpirationDate.Value - DateTime.Now).TotalDays;
            return (int)Math.Ceiling(delta);
        }

        public static bool IsExpired(Connection connection)
        {
            int? expireDays = NotificationExpiredCreditCardDescriptor.GetExpirationDays(connection);
            // A null count makes the lifted comparison false, so entries without a card date are
            // never reported as expired.
            return expireDays < 0;
        }

        public static bool IsExpiring(Connection connection)
        {
            int? expireDays = NotificationExpiredCreditCardDescriptor.GetExpirationDays(connection);

            if (!expireDays.HasValue)
            {
                return false;
            }

            // The window includes both ends, 0 through 90 days, so a card less than a day past its
            // date still lands here as 0.
            return expireDays >= 0 && expireDays <= 90;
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

                // Expired is tested first, so a card gets one notice at most, never both.
                if (NotificationExpiredCreditCardDescriptor.IsExpired(conn))
                {
                    ni = this.CreateNotificationInfo(MsgResources.NotiticationExpiredCreditCard, NotificationInfoType.Expiration, NotificationInfoLevel.Error, SvgNames.CreditCard);
                }
                else if (NotificationExpiredCreditCardDescriptor.IsExpiring(conn))
                {
                    ni = this.CreateNotificationInfo(MsgResources.NotiticationExpiringCreditCard, NotificationInfoType.Expiration, NotificationInfoLevel.Warning, SvgNames.CreditCard);
                    ni.Days = NotificationExpiredCreditCardDescriptor.GetExpirationDays(conn).GetValueOrDefault();
                }

                if (ni != null)
                {
                    // Both checks above return a result only when a data entry exists, so
                    // DataEntry is present whenever ni is set.
                    ni.Date = conn.DataEntry.CreditCardExpirationDate;
                    ni.Connection = conn;
                    ni.SourceDestination = destination;
                    ni.SourceName = conn.GetNameFormatted();
                    result.Add(ni);
                }
            }
        }
    }
}
