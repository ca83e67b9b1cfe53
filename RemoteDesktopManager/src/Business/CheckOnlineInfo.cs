/*
 * Carries one connection's data for an online check: its ID, group, connection type and parameters
 * are fixed at construction, and ConnectionIsAvailable is the only property that can be set later.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class CheckOnlineInfo
	{
		public CheckOnlineInfo(Guid id, string groupName, ConnectionType connectionType, IsOnlineParameter parameters)
		{
			this.ID = id;
			this.GroupName = groupName;
			this.Parameters = parameters;
			this.ConnectionType = connectionType;
		}

		public ConnectionIsAvailable ConnectionIsAvailable { get; set; }

		public ConnectionType ConnectionType { get; private set; }

		public string GroupName { get; private set; }

		public Guid ID { get; private set; }

		public IsOnlineParameter Parameters { get; private set; }
	}
}
