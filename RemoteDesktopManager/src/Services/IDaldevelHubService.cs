/*
 * Hub service contract, extending IService, for connecting to a hub, reading vaults and entries by
 * ID, and importing connections or single entries into it. It also exposes the login info, the
 * importer client and a settable logged-in flag.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.RDMOProxy;
using Daldevel.Hub.Interoperability.Entities.Entries;
using Daldevel.Hub.Interoperability.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
	public interface IDaldevelHubService : IService
	{
		/// <summary>
		/// isRetrying defaults to false.
		/// </summary>
		bool ConnectToHub(string host, string masterKey, Guid connectionID, bool isRetrying = false);
		HubEntry GetEntry(Guid id);
		HubVault GetVault(Guid id);
		Daldevel.RemoteDesktopManager.Business.Connection[] ImportEntriesToHub(Daldevel.RemoteDesktopManager.Business.Connection[] connections, Guid vaultID, Daldevel.RemoteDesktopManager.Business.Connection[] allConnectionsInListView);
		bool ImportEntryToHub(HubEntry hubEntry);
		bool LoginToLucid(IRDMOClient hubClient, bool isLogged);
		HubVault[] GetVaults();
		HubEntry[] GetEntries(Guid vaultID);
		RDMOLoginEntity LoginInfo { get; }
		IRDMOClient HubClientImporter { get; }
		bool IsLoggedToImporter { get; set; }
	}

}
