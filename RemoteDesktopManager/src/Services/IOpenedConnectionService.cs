/*
 * Tracks open connections. Watchers are added, found by id or by id and type, and focused or
 * closed by id. Queries tell whether a connection is open or may be opened more than once. The
 * service also keeps the last opened connection, which callers can clear.
 */
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IOpenedConnectionService : IService
	{
		ConnectionWatcher[] ConnectionWatchers { get; }

		bool IsCurrent { get; }

		Connection LastOpenConnection { get; }

		OpenedConnection[] OpenedConnections { get; }

		void AddOpenedConnection(ConnectionWatcher connectionWatcher);

		bool AllowMultipleConnection(Connection connection);

		void ClearLastOpenConnection();

		void Close(Guid connectionId);

		ConnectionWatcher Find(Guid id);

		ConnectionWatcher FindByConnectionType(Guid connectionID, ConnectionType connectionType);

		bool Focus(Guid id, ConnectionType connectionType, string groupName);

		bool IsOpened(Connection connection, bool checkForConnectionType = false);

		void UpdateConnectionInfo(Connection connection);

		void UpdateOpenedConnections();
	}
}
