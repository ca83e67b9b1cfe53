/*
 * Manages the private vault. It exposes the vault's engine, data source, connection arrays and
 * readiness flags. Its members find entries by name or ID, refresh, save content and select one ID
 * from a list. FindConnection has a default body that goes through Engine with a null-conditional
 * call, so implementers need not provide it.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IPrivateConnectionService : IService
	{
		Connection[] Connections { get; }

		Connection[] ConnectionWithSubConnections { get; }

		ConnectionEngine Engine { get; }

		bool IsCurrent { get; }

		bool IsReady { get; }

		BaseConnectionDataSource PrivateDataSource { get; }

		PrivateSearchStringResult FindConnectionIDByName(PrivateVaultSearchParameter parameters);

		/// <summary>
		/// The private vault's entry with this ID, or null.
		/// </summary>
		Connection FindConnection(string connectionID) => Engine?.FindConnection(connectionID);

		BaseConnectionDataSource GetPrivateDataSource(BaseConnectionDataSource dataSource);

		bool IsSupported(BaseConnectionDataSource dataSource = null);

		void Refresh(BaseConnectionDataSource dataSource = null);

		void SaveConnectionContent(string content);

		string SelectConnectionFromList(List<string> connectionIDs);
	}
}
