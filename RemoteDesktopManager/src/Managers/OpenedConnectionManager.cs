using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Gateway for tracking open sessions. The arrays are read from the service on each access.
	/// </summary>
	static class OpenedConnectionManager
	{
		internal static ConnectionWatcher[] ConnectionWatchers => Kernel.OpenedConnectionService.ConnectionWatchers;

		internal static OpenedConnection[] OpenedConnections => Kernel.OpenedConnectionService.OpenedConnections;

		internal static bool IsCurrent => Kernel.OpenedConnectionService.IsCurrent;

		/// <summary>
		/// Whether a session is still open, which closing the application asks about.
		/// </summary>
		internal static bool HasOpenedConnectionOnClose() => OpenedConnections?.Length > 0;

		internal static void UpdateOpenedConnections() => Kernel.OpenedConnectionService.UpdateOpenedConnections();

		internal static void AddOpenedConnection(ConnectionWatcher connectionWatcher) => Kernel.OpenedConnectionService.AddOpenedConnection(connectionWatcher);

		/// <summary>
		/// Sessions are identified by the entry Guid.
		/// </summary>
		internal static void Close(Guid connectionId) => Kernel.OpenedConnectionService.Close(connectionId);
		internal static void Close(Connection connection) => Close(connection.ID);

		/// <summary>
		/// Closes every session still open (the application is closing), entry by entry through Close.
		/// </summary>
		internal static void Terminate()
		{
			foreach (var id in (ConnectionWatchers ?? []).Select(w => w.ConnectionResult?.Connection?.ID).OfType<Guid>().Distinct().ToArray())
				Close(id);
		}

		internal static ConnectionWatcher Find(Guid id) => Kernel.OpenedConnectionService.Find(id);

		/// <summary>
		/// Looks a session up by entry id together with connection type.
		/// </summary>
		internal static ConnectionWatcher FindByConnectionType(Guid connectionID, ConnectionType connectionType) => Kernel.OpenedConnectionService.FindByConnectionType(connectionID, connectionType);

		/// <summary>
		/// Returns the service's result for the focus attempt.
		/// </summary>
		internal static bool Focus(Guid id, ConnectionType connectionType, string groupName) => Kernel.OpenedConnectionService.Focus(id, connectionType, groupName);

		/// <summary>
		/// Matching on connection type is off by default.
		/// </summary>
		internal static bool IsOpened(Connection connection, bool checkForConnectionType = false) => Kernel.OpenedConnectionService.IsOpened(connection, checkForConnectionType);

		/// <summary>
		/// Whether one of the entries is open.
		/// </summary>
		internal static bool HasOpenedConnection(Connection[] connections) => connections != null && connections.Any(c => IsOpened(c));

		internal static void UpdateConnectionInfo(Connection connection) => Kernel.OpenedConnectionService.UpdateConnectionInfo(connection);

		/// <summary>
		/// Whether the entry is open in an embedded tab of the application.
		/// </summary>
		internal static bool IsOpenedEmbedded(Connection connection) => connection != null && (Kernel.OpenedConnectionService.Find(connection.ID)?.ConnectionResult?.IsOpenedEmbedded ?? false);

		/// <summary>
		/// Whether a session of one of the entry's sub-connections is open.
		/// </summary>
		internal static bool HasOpenedSubConnection(Connection connection) => connection != null && (ConnectionWatchers ?? []).Any(w => w.ConnectionResult?.Connection is { } opened && opened.ID != connection.ID && opened.ParentConnectionId == connection.ID);

		/// <summary>
		/// The open sessions of the given entries that are of the given connection type.
		/// </summary>
		internal static ConnectionWatcher[] GetOpenedConnectionsFromConnections(Connection[] connections, ConnectionType connectionType) => (ConnectionWatchers ?? []).Where(w => w.ConnectionResult?.Connection is { } opened && opened.ConnectionType == connectionType && connections.Any(c => c.ID == opened.ID)).ToArray();

		/// <summary>
		/// Ends the process that a session of the entry started; false when it is gone already.
		/// </summary>
		internal static bool CloseProcess(System.Diagnostics.Process process, Connection connection)
		{
			if (process == null || process.HasExited)
				return false;

			process.Kill(true);
			return true;
		}
	}
}
