using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Builds at most one notification about the current data source's offline cache expiring, not
	/// about single connections. Static helpers work out fractional days to expiry and classify
	/// them against the data source's warning threshold.
	/// </summary>
	public class NotificationExpiredOfflineDescriptor : NotificationInfoDescriptor
	{
		public NotificationExpiredOfflineDescriptor() : base("ExpiredOffline")
		{
		}

		/// <summary>
		/// Gives the fractional days from now until the offline expiration, negative once it has
		/// passed, or null for a null source, no expiration, or any exception thrown while reading
		/// it. Example: an expiry 36 hours from now gives 1.5.
		/// </summary>
		public static double? GetExpirationDays(BaseConnectionDataSource dataSource)
		{
			if(dataSource == null)
				return null;

			try
			{
				var expiration = dataSource.OfflineEngine.GetExpiration();
				if (expiration != null)
				{
					return (expiration.Value - DateTime.Now).TotalDays;
				}
				else
				{
					return null;
				}
			}
			catch
			{
				return null;
			}
		}

		public static bool IsExpired(BaseConnectionDataSource dataSource)
		{
			var days = GetExpirationDays(dataSource);

			// Uses the lifted comparison: a null day count gives false, so an unknown expiry never
			// counts as expired.
			return days <= 0;
		}

		public static bool IsExpiring(BaseConnectionDataSource dataSource)
		{
			var days = GetExpirationDays(dataSource);

			if (days == null)
				return false;

			// Expiring means strictly after now and within the notification window. With a window
			// of 7, a value of 7.0 qualifies and 7.2 does not.
			if (days > 0 && days <= dataSource.Context.DataSourceSettings.OfflineModeExpirationNotification)
				return true;

			return false;
		}

		/// <summary>
		/// Skips the base connection scan and checks only the engine's data source.
		/// </summary>
		public override NotificationInfo[] Refresh(ConnectionEngine engine)
		{
			CurrentEngine = engine;

			var result = new List<NotificationInfo>();

			Process(CurrentEngine.DataSource, result);


			return result.ToArray();
		}

		/// <summary>
		/// Returns false for every notification.
		/// </summary>
		public override bool View(NotificationInfo notification)
		{
			return false;
		}

		/// <summary>
		/// A null data source produces nothing: both checks return false and notificationInfo stays
		/// null.
		/// </summary>
		void Process(BaseConnectionDataSource dataSource, List<NotificationInfo> result)
		{
			NotificationInfo notificationInfo = null;

			if (IsExpired(dataSource))
			{
				notificationInfo = CreateNotificationInfo(MsgResources.NotiticationExpiredOffline, NotificationInfoType.ExpiredEntry, NotificationInfoLevel.Error, SvgNames.DataSource);
			}
			else if (IsExpiring(dataSource))
			{
				notificationInfo = CreateNotificationInfo(MsgResources.NotiticationExpiringOffline, NotificationInfoType.ExpiredEntry, NotificationInfoLevel.Warning, SvgNames.DataSource);
				// Rounds up, so 1.5 days shows as 2. GetExpirationDays runs again here against a
				// fresh clock reading.
				notificationInfo.Days = (int)Math.Ceiling(GetExpirationDays(dataSource) ?? 0);
			}

			// A notification is added only while the source is actually offline; otherwise the
			// notification built above is dropped.
			if (notificationInfo != null && dataSource.IsOffline)
			{
				var expiration = dataSource.OfflineEngine.GetExpiration();
				if (expiration != null)
				{
					notificationInfo.Date = expiration.Value;
				}

				notificationInfo.SourceName = dataSource.DisplayText;
				notificationInfo.IsDataSource = true;
				result.Add(notificationInfo);
			}
		}
	}
}
