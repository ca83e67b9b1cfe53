/*
 * Flags web-page entries in a hub data source that still carry stored credentials. Each such entry
 * gets an Error notification whose resolve action clears those credentials and saves the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
	public class NotificationCorruptedHubWebsiteConnectionDescriptor : NotificationInfoDescriptor
	{
		public NotificationCorruptedHubWebsiteConnectionDescriptor() : base("CorruptedHubWebsiteConnection")
		{
		}

		/// <summary>
		/// CurrentEngine is set before the hub check because each resolve action reads it later to
		/// save the entry; data sources that are not hubs return an empty array.
		/// </summary>
		public override NotificationInfo[] Refresh(ConnectionEngine engine)
		{
			CurrentEngine = engine;

			if (!CurrentEngine.DataSource.IsHub)
				return Array.Empty<NotificationInfo>();

			return base.Refresh(engine);
		}

		protected override void Process(Connection[] connections, ConnectionDataSourceDestination destination, List<NotificationInfo> result)
		{
			// Returns early on a null or empty array.
			if(connections.IsNullOrEmpty())
				return;

			foreach (var c in connections.Where(c => c.ConnectionType == ConnectionType.HttpHttps))
			{
				// Only entries with exactly one connection type go on; those with zero or several
				// types are skipped.
				var connectionTypeFlagCount = c.DataEntry.ConnectionTypes.Count;
				if (connectionTypeFlagCount > 1 || connectionTypeFlagCount == 0)
					continue;
				
				if (c.DataEntry.ConnectionTypes.First().DataEntryConnectionType != DataEntryConnectionType.OnlineWebPage)
					continue;

				var hasUsername = !string.IsNullOrEmpty(c.DataEntry.UserName);
				var hasDomain = !string.IsNullOrEmpty(c.DataEntry.Domain);
				var hasPassword = !string.IsNullOrEmpty(c.DataEntry.Password);
				
				// At least one of user name, domain or password must be set; entries with none
				// have nothing to clear.
				if(!hasUsername && !hasDomain && !hasPassword)
					continue;
				
				var notification = CreateNotificationInfo(MsgResources.PotentiallyCorruptedWebConnection, NotificationInfoType.NotificationCenter, NotificationInfoLevel.Error);
				notification.Connection = c;
				notification.SourceDestination = destination;
				notification.SourceName = c.GetNameFull();
				// Clears the three credential fields, stamps the update time in UTC, and reports
				// success when SaveConnection returns a non-null value.
				notification.ResolveAction = () =>
				{
					var dataEntry = notification.Connection.DataEntry;
					dataEntry.UserName = string.Empty;
					dataEntry.Password = string.Empty;
					dataEntry.Domain = string.Empty;
					notification.Connection.UpdateDateTime = System.DateTime.UtcNow;
					
					return CurrentEngine.DataSource.SaveConnection(notification.Connection) != null;
				};
				result.Add(notification);
			}
		}
	}
}
