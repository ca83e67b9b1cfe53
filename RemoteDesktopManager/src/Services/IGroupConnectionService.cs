/*
 * Builds group lists from connection arrays and splits a group path into its parts. The two
 * SplitInGroupConnections overloads differ in their source. One reads from an engine and has an
 * allowNull flag. The other takes an explicit list and needs isFolder stated.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IGroupConnectionService : IService
	{
		List<Connection> GetConnectionGroupList(ConnectionEngine engine, Connection[] connections, bool showCredentialGroupOnly = false, bool loadCredentialsInSessions = true);

		Connection[] GetAvailableGroups(Connection[] allConnections, Connection includeConnection, ConnectionEngine engine);

		Connection[] SplitInGroupConnections(ConnectionEngine engine, string groupName, bool allowNull, bool isFolder = false);

		Connection[] SplitInGroupConnections(List<Connection> connections, string groupName, bool isFolder);

		string[] SplitGroup(string folder, bool removeEmptyEntries = false);
	}
}
