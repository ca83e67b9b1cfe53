/*
 * Switches a personal hub data source between offline and online and decrypts cached connections
 * before use. GoOffline needs the parent to be a HubPersonalConnectionDataSource that the legacy
 * manager can connect offline; otherwise it disconnects, locks the source and throws.
 * PrepareConnections relies on a data key registered for the parent's ID.
 */
using System;
using System.Collections.Generic;

using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class HubPersonalOfflineSubDataSource : OfflineSubDataSource
	{
		public override bool ClearOfflineOnLoad => false;

		public override void GoOffline()
		{
			if (!(Parent is HubPersonalConnectionDataSource dataSource) ||
			    !DaldevelHubPersonalLegacyDataSourceManager.ConnectOffline(dataSource))
			{
				this.OfflineNotAvailable();
			}
		}

		public override void GoOnline()
		{
			//This is used to unlock the connection if required.
			IsLocked = false;
			DaldevelHubPersonalLegacyDataSourceManager.Disconnect(Parent.ID);
		}

		public override void PrepareConnections(List<Connection> connections)
		{
			if (!DaldevelHubPersonalLegacyDataSourceManager.HasDataKey(this.Parent.ID))
			{
				// With no data key for the parent, nothing can be decrypted, so every cached
				// connection is dropped.
				connections.Clear();
				return;
			}

			Guid sourceId = this.Parent.ID;

			foreach (Connection conn in connections)
			{
				var k = DaldevelHubPersonalLegacyDataSourceManager.GetDataKey(sourceId);
				conn.DecryptSensitives(k);
				conn.DecryptPasswords(k, null);
			}
		}

		private void OfflineNotAvailable()
		{
			DaldevelHubPersonalLegacyDataSourceManager.Disconnect(this.Parent.ID);
			// The source stays locked after the exception until GoOnline clears the lock.
			this.IsLocked = true;
			throw new DisconnectConnectionException(MsgResources.OfflineNotAvailable, Parent, false);
		}
	}
}
