using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Raises a notification for each connection that has expired or will soon expire, with expiry
	/// checks handed off to ConnectionStatusManager.
	/// </summary>
	public class NotificationExpiredConnectionDescriptor : NotificationInfoDescriptor
	{
		public NotificationExpiredConnectionDescriptor() : base("ExpiredConnection")
		{
		}

		protected override void Process(Connection[] connections, ConnectionDataSourceDestination destination, List<NotificationInfo> result)
		{
			foreach (var c in connections)
			{
				if (c == null)
					continue;

				// Left unassigned on purpose: every branch either assigns it or continues, which
				// the compiler checks.
				NotificationInfo notificationInfo;

				// Expired is tested first, so an entry that matches both tests gets the Error
				// notification without a day count.
				if (ConnectionStatusManager.IsExpired(c))
				{
					notificationInfo = CreateNotificationInfo(MsgResources.NotiticationExpiredEntry, NotificationInfoType.ExpiredEntry, NotificationInfoLevel.Error);
				}
				else if (ConnectionStatusManager.IsExpiring(c))
				{
					notificationInfo = CreateNotificationInfo(MsgResources.NotiticationExpiringEntry, NotificationInfoType.ExpiredEntry, NotificationInfoLevel.Warning);
					// Only the expiring case records the remaining days.
					notificationInfo.Days = ConnectionStatusManager.GetExpirationDays(c);
				}
				else
				{
					continue;
				}

				// Both cases take their date from the entry's metadata expiration.
				notificationInfo.Date = c.MetaInformation.Expiration;
				notificationInfo.Connection = c;
				notificationInfo.SourceDestination = destination;
				notificationInfo.SourceName = c.GetNameFormatted();
				result.Add(notificationInfo);
			}
		}
	}
}
